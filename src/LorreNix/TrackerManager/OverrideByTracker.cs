/*
 * Makes a scene object follow the physical tracker held in a TrackersManager slot, and fall back
 * to its own parent when that tracker is missing. Each instance registers itself in the static
 * sceneElements list at Start. TrackersManager then calls UpdateFromTrackerManager on every
 * registered element each frame. That call either parents the object under the tracker's transform
 * with a fixed local offset or returns it to its starting parent, and turns off any
 * SteamVR_Behaviour_Pose on it while the tracker drives it.
 */
using System.Collections.Generic;
using Valve.VR;
using UnityEngine;

namespace LorreNix.TrackerManager
{
    public class OverrideByTracker : MonoBehaviour
    {

        /// <summary>
        /// Shared registry read by TrackersManager.Update; destroyed objects compare equal to null
        /// in Unity, so both classes prune those entries.
        /// </summary>
        public static List<OverrideByTracker> sceneElements = new List<OverrideByTracker>();
        /// <summary>
        /// Slot index in TrackersManager's used-tracker list, not an OpenVR device index.
        /// </summary>
        public int trackerIndex;
        private Transform initialParent;
        private SteamVR_Behaviour_Pose steamVR_Behaviour_Pose;
        /// <summary>
        /// Local position and Euler rotation applied relative to the tracker transform while
        /// tracked.
        /// </summary>
        public Vector3 deltaPosition;
        public Vector3 deltaRotation;


        // Start is called before the first frame update
        void Start()
        {
            sceneElements.RemoveAll(x => x == null);
            initialParent = transform.parent;
            steamVR_Behaviour_Pose = GetComponent<SteamVR_Behaviour_Pose>();
            sceneElements.Add(this);
        }

        public void UpdateFromTrackerManager()
        {
            Tracker tracker = TrackersManager.GetTracker(trackerIndex);
            // Needs an assigned slot, a known device index and a live OpenVR connection; otherwise
            // the object goes back to its starting parent.
            bool isTracked = (tracker != null && tracker.IsActive() && tracker.IsConnected());
            if (steamVR_Behaviour_Pose)
            {
                // Only one source moves the object: the tracker parent while tracked, its own pose
                // component otherwise.
                steamVR_Behaviour_Pose.enabled = !isTracked;
            }
            // SetParent keeps the current world pose by default, so when the tracker is lost the
            // object stays where it was last placed.
            transform.SetParent(isTracked ? TrackersManager.GetTrackerTransform(trackerIndex) : initialParent);

            if (isTracked)
            {
                transform.localPosition = deltaPosition;
                transform.localEulerAngles = deltaRotation;
            }
        }

        public bool IsTrackerActive()
        {
            return (TrackersManager.GetTracker(trackerIndex) != null && TrackersManager.GetTracker(trackerIndex).IsActive() && TrackersManager.GetTracker(trackerIndex).IsConnected());
        }
    }
}
