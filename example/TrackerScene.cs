// Scene 0's VR trackers: the TrackersManager (kept across loads by its own Awake) with the tracker
// template it instantiates per detected tracker and the parent of those trackers, both inside its
// own object so they reach the game scene with it; and the VR devices the menu shows: the left
// controller (shown while its pose device is there) and the back tracker, which OverrideByTracker
// puts on the first used tracker (shown while that tracker is tracked). SteamVR's devices come from
// the stand-in's devices file (stubs/ValveVR.cs).
using LorreNix.TrackerManager;
using UnityEngine;
using Valve.VR;

namespace Example
{
    public static partial class Scenes
    {
        public static TrackersManager Trackers;
        public static OverrideByTracker BackTracker;
        public static ActiveIfDeviceDetected BackTrackerShown, LeftControllerShown;

        static partial void TrackerObjects()
        {
            GameObject manager = Obj("TrackersManager");
            Trackers = manager.AddComponent<TrackersManager>();
            Trackers.canOverrideDevice = true;
            Trackers.numberOfTrackersNeeded = 1;
            Trackers.parentOfGenereated_TrackerGameObject = Obj("Trackers", manager.transform).transform;
            // The template stands for the tracker prefab: kept out of play under an inactive holder.
            GameObject template = Obj("Tracker", Obj("Prefabs", manager.transform, false).transform);
            template.AddComponent<SteamVR_TrackedObject>().index = SteamVR_TrackedObject.EIndex.None;
            Obj("Model", template.transform);
            Trackers.template_TrackerGameObject = template;

            Transform devices = Obj("VR Devices").transform;
            GameObject left = Obj("Controller (left)", devices);
            left.AddComponent<SteamVR_Behaviour_Pose>().inputSource = SteamVR_Input_Sources.LeftHand;
            LeftControllerShown = left.AddComponent<ActiveIfDeviceDetected>();
            LeftControllerShown.steamVR_Behaviour_Pose = left.GetComponent<SteamVR_Behaviour_Pose>();
            LeftControllerShown.objets = new[] { Obj("Model", left.transform) };

            GameObject back = Obj("Tracker (back)", devices);
            back.AddComponent<SteamVR_Behaviour_Pose>().inputSource = SteamVR_Input_Sources.Waist;
            BackTracker = back.AddComponent<OverrideByTracker>();
            BackTracker.trackerIndex = 0;
            BackTrackerShown = back.AddComponent<ActiveIfDeviceDetected>();
            BackTrackerShown.overrideByTracker = BackTracker;
            BackTrackerShown.objets = new[] { Obj("Model", back.transform) };
        }
    }
}
