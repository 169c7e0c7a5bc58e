/*
 * Stores a dropdown's option list and selected index, and keeps the index consistent with the
 * list. An empty list forces -1, and an out-of-range index on a non-empty list falls back to 0.
 */
using System.Collections.Generic;

public class DropdownInfo
{
    public int IndexSelected;
    public List<string> Options;

    public DropdownInfo()
    {
        IndexSelected = -1;
        Options = new List<string>();
    }
    
    /// <summary>
    /// Example: index 5 with three options becomes 0, and index 2 with no options becomes -1. The
    /// list is rebuilt through Extensions.Clone, so later edits to the caller's list do not show
    /// here.
    /// </summary>
    public DropdownInfo(int indexSelected, List<string> options)
    {
        IndexSelected = indexSelected;
        Options = options != null ? options.Clone() as List<string> : new List<string>();
        if (Options.Count == 0)
        {
            IndexSelected = -1;
        }
        else
        {
            if(IndexSelected >= Options.Count || IndexSelected < 0)
                IndexSelected = 0;
        }
    }

    public DropdownInfo(DropdownInfo other)
    {
        IndexSelected = other.IndexSelected;
        Options = other.Options != null ? other.Options.Clone() as List<string> : new List<string>();
        if (Options.Count == 0)
        {
            IndexSelected = -1;
        }
        else
        {
            if(IndexSelected >= Options.Count || IndexSelected < 0)
                IndexSelected = 0;
        }
    }

    public DropdownInfo Clone()
    {
        return new DropdownInfo(this);
    }
}
