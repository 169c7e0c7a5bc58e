/*
 * At Start, opens the module named in Input.json and marks every CommunicationManagerHandler as
 * waiting. Update then imports input values into each handler the first time it is active in the
 * hierarchy, so handlers on panels opened later are filled when they appear.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ModuleValuesImporter : MonoBehaviour
{
    public GameObject Container;
    public List<CommunicationManagerHandler> CommunicationManagerHandlerList;
    /// <summary>
    /// One flag per handler, matched by position. It stays null until Start finds Input.json, which
    /// keeps Update idle. The handler list must not grow after Start, or InitNeeded[i] goes out of
    /// range.
    /// </summary>
    private List<bool> InitNeeded;

    private void ResetInitNeededList(bool state)
    {
        if (InitNeeded == null)
        {
            InitNeeded = new List<bool>();
        }
        InitNeeded.Clear();

        for (int i = 0; i < CommunicationManagerHandlerList.Count; i++)
        {
            InitNeeded.Add(state);
        }
    }
    
    private void Start()
    {
        // if we are not in the Qt part we stop here to avoid shutdown the application if Input.json or Output.json are deleted
        if (!File.Exists(Application.dataPath + "/../gp.lock"))
        {
            // File.Delete does not throw for a missing file, and InitNeeded stays null on this
            // path.
            File.Delete(Application.dataPath + "/../Input.json");
            File.Delete(Application.dataPath + "/../Output.json");
            return;
        }
        
        if (File.Exists(Application.dataPath + "/../Input.json"))
        {
            CommunicationSettings settings =
                    (CommunicationManager.ImportClass(Application.dataPath + "/../Input.json",
                        typeof(CommunicationSettings), false) as CommunicationSettings);
            // Only the part before the first ';' names the module; for example "ModA;Opt;1" gives
            // "ModA".
            string selectedModule = settings.SelectedModule.Split(';')[0];
            
            ResetInitNeededList(true);
            
            if (Container != null && Container.transform.Find(selectedModule) != null)
            {
                Container.transform.Find(selectedModule).gameObject.SetActive(true);
            }
        }
    }

    private void Update()
    {
        if (InitNeeded != null && CommunicationManagerHandlerList != null)
        {
            for (int i = 0; i < CommunicationManagerHandlerList.Count; i++)
            {
                if (InitNeeded[i] && CommunicationManagerHandlerList[i].gameObject.activeInHierarchy)
                {
                    CommunicationManagerHandlerList[i].ImportInputValuesToModule();
                    InitNeeded[i] = false;
                }
            }
        }
    }
}
