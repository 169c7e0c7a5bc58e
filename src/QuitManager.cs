/*
 * Escape, or a call to Quit(), exits the application when a gp.lock file exists beside the data
 * folder; otherwise it loads the menu scene. The file is checked once at Start.
 * BeforeApplicationQuit fires on quit only in the lock case.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class QuitManager : MonoBehaviour {
    public int menuSceneIndex;

    private bool _isGPLockFound;

    public UnityEvent BeforeApplicationQuit;


    void Start() {
        _isGPLockFound = File.Exists(Application.dataPath + "/../gp.lock");
    }

    private void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            Quit();
        }
    }

    public void Quit() {
        if (_isGPLockFound) {
            Application.Quit();
        } else {
            SceneManager.LoadScene(menuSceneIndex);
        }
    }

    private void OnApplicationQuit() {
        if (_isGPLockFound) {
            BeforeApplicationQuit.Invoke();
        }
    }
}
