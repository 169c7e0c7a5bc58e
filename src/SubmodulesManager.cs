/*
 * Keeps a list of ASubmodule objects. The constructors build a new list from each submodule's
 * Clone, or an empty list for null input, and a null element in the source list throws.
 * AddSubmodule appends by reference without cloning.
 */
using System.Collections.Generic;

public class SubmodulesManager
{
    public List<ASubmodule> Submodules;

    public SubmodulesManager()
    {
        Submodules = new List<ASubmodule>();
    }
    
    public SubmodulesManager(List<ASubmodule> submodules)
    {
        Submodules = submodules != null ? submodules.Clone<ASubmodule>() as List<ASubmodule> : new List<ASubmodule>();
    }
    
    public SubmodulesManager(SubmodulesManager other)
    {
        Submodules = other.Submodules != null ? other.Submodules.Clone<ASubmodule>() as List<ASubmodule> : new List<ASubmodule>();
    }
    
    public void AddSubmodule(ASubmodule submodule)
    {
        Submodules.Add(submodule);
    }

    public SubmodulesManager Clone()
    {
        return new SubmodulesManager(this);
    }
}
