/*
 * Each frame, shows or hides every object in objets according to whether a tracked device is
 * present, judged by a pose component's device index, by a tracker override, or by both.
 */
using UnityEngine;

using Valve.VR;
using LorreNix.TrackerManager;

public class ActiveIfDeviceDetected : MonoBehaviour
{
    public SteamVR_Behaviour_Pose steamVR_Behaviour_Pose;
    public OverrideByTracker overrideByTracker;

    public GameObject[] objets;

    void Start()
    {
        // Running Update here applies the state before the first Update call.
        Update();
    }

    // Update is called once per frame
    void Update()
    {
        if (steamVR_Behaviour_Pose)
        {
            foreach(GameObject obj in objets)
            {
                obj.SetActive(steamVR_Behaviour_Pose.GetDeviceIndex() != -1);
            }
        }

        if (overrideByTracker)
        {
            foreach (GameObject obj in objets)
            {
                // When both references are set, this pass runs second, so the tracker override
                // decides the final state.
                obj.SetActive(overrideByTracker.IsTrackerActive());
            }
        }
    }
}
