/*
 * Shows the update pop-up once per software version. On first start, it writes a lock file named
 * after MainMenu's version beside the data folder; if that file already exists, the pop-up stays
 * hidden.
 */
using System.IO;
using UnityEngine;
using LorreNix.Menu;

public class UpdateNotificationManager : MonoBehaviour
{
    // Public
    public GameObject NotificationPopUp;
    public MainMenu MainMenu;

    // Private
    private string NotificationLockPath;

    // Start is called before the first frame update
    void Start()
    {
        if (MainMenu == null)
        {
            Debug.LogError("MainMenu GameObject was not linked", gameObject);
            NotificationPopUp.SetActive(false);
            return;
        }

        // Example: version 1.4 gives <dataPath>/../1.4.lock, so a new version has no lock yet and
        // shows the pop-up again.
        NotificationLockPath = Application.dataPath + "/../" + MainMenu.softwareVersion + ".lock";

        if (File.Exists(NotificationLockPath))
        {
            NotificationPopUp.SetActive(false);
            return;
        }

        NotificationPopUp.SetActive(true);
        File.WriteAllText(NotificationLockPath, "");
    }
}
