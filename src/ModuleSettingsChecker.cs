/*
 * At Start, reads Input.json from the folder above the data path and uses its SelectedModule
 * string to open one menu panel and preselect an entry in it. The string is split on ';'. The
 * first part names the child of InterfaceMenuContainer to activate, the second names the entry,
 * and the third chooses whether the entry is looked up among toggle panels or among dropdown
 * options. With no file, no container or a failed import, nothing changes.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class ModuleSettingsChecker : MonoBehaviour
{
    public GameObject InterfaceMenuContainer;
    public GameObject[] dropdowns;
    public GameObject[] panels;

    private CommunicationSettings _settings;

    public void OpenSpecificPanelAndSubmodule()
    {
        if (File.Exists(Application.dataPath + "/../Input.json"))
        {
            _settings = CommunicationManager.ImportClass(Application.dataPath + "/../Input.json", typeof(CommunicationSettings), false) as CommunicationSettings;

            if (_settings != null && InterfaceMenuContainer != null)
            {
                foreach (Transform child in InterfaceMenuContainer.transform)
                {
                    // Example: "ModA;Opt;1" activates the child named ModA, then selects the
                    // option "Opt" in each dropdown that has it. A single part such as "ModA" only
                    // opens the panel.
                    string[] informations = _settings.SelectedModule.Split(';');
                    if (child.name == informations[0])
                    {
                        child.gameObject.SetActive(true);
                        if (child.gameObject.GetComponent<Animator>() != null)
                        {
                            child.gameObject.GetComponent<Animator>().Play("Pannel_Open");
                        }

                        if (informations.Length >= 3)
                        {
                            string panelPos = informations[2];
                            switch (panelPos)
                            {
                                case "0":
                                    // Mode 0: in each panel holding a child named like the entry,
                                    // every child's toggle is switched off before that one is
                                    // switched on. Each child must carry a Toggle or this throws,
                                    // and changing isOn fires the toggle's onValueChanged.
                                    foreach (GameObject panel in panels)
                                    {
                                        Transform informationPanel = panel.transform.Find(informations[1]);
                                        if (informationPanel != null)
                                        {
                                            foreach (Transform p in panel.transform)
                                            {
                                                p.gameObject.GetComponent<Toggle>().isOn = false;
                                            }

                                            informationPanel.gameObject.GetComponent<Toggle>().isOn = true;
                                        }
                                    }

                                    break;
                                // Modes 1 and 2 do the same thing: set every dropdown whose
                                // options contain the text. Setting value fires onValueChanged
                                // when the index changes. Any other mode value is ignored.
                                case "1":
                                    foreach (GameObject dropdown in dropdowns)
                                    {
                                        Dropdown drop = dropdown.GetComponent<Dropdown>();
                                        if (drop != null)
                                        {
                                            int index = drop.options.FindIndex(x => x.text == informations[1]);
                                            if (index != -1)
                                            {
                                                drop.value = index;
                                            }
                                        }
                                    }

                                    break;
                                case "2":
                                    foreach (GameObject dropdown in dropdowns)
                                    {
                                        Dropdown drop = dropdown.GetComponent<Dropdown>();
                                        if (drop != null)
                                        {
                                            int index = drop.options.FindIndex(x => x.text == informations[1]);
                                            if (index != -1)
                                            {
                                                drop.value = index;
                                            }
                                        }
                                    }

                                    break;
                            }
                        }
                    }
                }
            }
        }
    }
    
    private void Start()
    {
        OpenSpecificPanelAndSubmodule();
    }
}
