/// <summary>
/// Wraps a ParameterManager for session parameters. The constructors deep-copy it through Clone and
/// never leave it null. AddParameter forwards to ParameterManager.AddParameter, storing the value
/// by reference and replacing any entry with the same key.
/// </summary>
public class SessionParametersManager
{
    public ParameterManager ParameterManager;
    
    
    public SessionParametersManager()
    {
        ParameterManager = new ParameterManager();
    }
    
    public SessionParametersManager(ParameterManager parameterManager)
    {
        ParameterManager = parameterManager != null ? parameterManager.Clone() : new ParameterManager();
    }
    
    public SessionParametersManager(SessionParametersManager other)
    {
        ParameterManager = other.ParameterManager != null ? other.ParameterManager.Clone() : new ParameterManager();
    }
    
    // ======== Parameter CRUD ======== //
    
    public void AddParameter(string key, AParameter value) {
        ParameterManager.AddParameter(key, value);
    }
    
    public SessionParametersManager Clone()
    {
        return new SessionParametersManager(this);
    }
}
