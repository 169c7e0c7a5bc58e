/*
 * Picks one CommunicationManagerHandler from a UI choice and asks it to refresh either its input
 * file or its output file.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnvironmentHandler : MonoBehaviour
{
    public Dropdown Dropdown;
    public List<Toggle> Toggles;
    public List<CommunicationManagerHandler> Handlers;

    /// <summary>
    /// An assigned Dropdown takes precedence; otherwise the first toggle that is on gives the
    /// index. Handlers are matched by position. With no selection the index stays -1, and an index
    /// outside Handlers does nothing.
    /// </summary>
    public void RefreshSelectedHandler(bool refreshInputFile)
    {
        int index = -1;
        if (Dropdown != null)
        {
            index = Dropdown.value;
        }
        else
        {
            if (Toggles != null && Toggles.Count > 0)
            {
                for (int i = 0; i < Toggles.Count; i++)
                {
                    if (Toggles[i].isOn)
                    {
                        index = i;
                        break;
                    }
                }
            }
        }

        if (index >= 0 && index < Handlers.Count)
        {
            if (refreshInputFile)
            {
                Handlers[index].RefreshInputFile();
            }
            else
            {
                Handlers[index].RefreshOutputFile();
            }
        }
    }
}
