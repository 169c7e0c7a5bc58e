/*
 * Maps parameter names to AParameter objects. Its constructors deep-copy through each value's
 * Clone and keep null values as null.
 */
using System.Collections.Generic;
using System.Linq;

public class ParameterManager
{
    public Dictionary<string, AParameter> Parameters;

    public ParameterManager()
    {
        Parameters = new Dictionary<string, AParameter>();
    }
    
    public ParameterManager(Dictionary<string, AParameter> parameters)
    {
        // A null parameters argument makes ToDictionary throw ArgumentNullException.
        Parameters = parameters.ToDictionary(x => x.Key, x => x.Value != null ? x.Value.Clone() : null);
    }
    
    public ParameterManager(ParameterManager other)
    {
        Parameters = other.Parameters.ToDictionary(x => x.Key, x => x.Value != null ? x.Value.Clone() : null);
    }
    
    /// <summary>
    /// Stores value by reference without cloning and overwrites any existing entry for key.
    /// </summary>
    public void AddParameter(string key, AParameter value) {
        Parameters[key] = value;
    }
    
    public ParameterManager Clone()
    {
        return new ParameterManager(this);
    }
}
