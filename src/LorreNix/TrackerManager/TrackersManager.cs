/*
 * Finds SteamVR trackers through OpenVR, gives each one a GameObject that follows its pose, and
 * maps them onto a fixed number of slots that other code addresses by slot index. Each frame,
 * Update reads the render model names of device indexes 0 to 15. It keeps connected devices whose
 * name contains "tracker", other than "generic_tracker", keyed by serial number, then refreshes
 * the detected list, reassigns slots and drives every registered OverrideByTracker. A slot follows
 * its serial across index changes, and empty slots take the first unclaimed active tracker. A
 * single instance survives scene loads; the static wrappers forward to it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Valve.VR;
using System.Numerics;

namespace LorreNix.TrackerManager
{
    /// <summary>
    /// One physical tracker: its serial number as ID, its current OpenVR device index (-1 when
    /// absent) and the transform that follows it. The same type serves for detected devices and for
    /// slots, and a slot shares its detected tracker's transform.
    /// </summary>
    [Serializable]
    public class Tracker
    {
        public string ID = "";
        public int SteamVR_Index = -1;
        public Transform transform = null;

        public Tracker(string trackerID, int trackerIndex, Transform trackerTransform)
        {
            ID = trackerID;
            SteamVR_Index = trackerIndex;
            transform = trackerTransform;
        }

        public void SetIndex(int trackerIndex)
        {
            // Only a change of index toggles the GameObject: on for a real index, off for -1.
            if (SteamVR_Index != trackerIndex)
            {
                SteamVR_Index = trackerIndex;
                if (transform)
                {
                    transform.gameObject.SetActive(trackerIndex != -1);
                }
            }
        }

        public bool IsActive()
        {
            // Means known by serial and present at some index; it does not query OpenVR.
            return ID != "" && SteamVR_Index != -1;
        }

        public bool IsConnected()
        {
            if (SteamVR_Index == -1)
            {
                return false;
            }
            // Queries OpenVR at call time, so it can turn false before the next Update turns the
            // tracker off.
            return OpenVR.System.IsTrackedDeviceConnected((uint)SteamVR_Index);
        }

        public void TurnOff()
        {
            // The ID is kept, so a returning device with the same serial is matched to this entry
            // again.
            SteamVR_Index = -1;
            if (transform)
            {
                transform.gameObject.SetActive(false);
            }
        }

        public override string ToString()
        {
            return ("Tracker \"" + ID + "\" " + (IsActive() ? "Active" : "Undetected"));
        }
    }
    public class TrackersManager : MonoBehaviour
    {
        public static TrackersManager instance;

        /// <summary>
        /// Render model name per device index, rebuilt every frame.
        /// </summary>
        private List<string> _devicesList = new List<string>();
        /// <summary>
        /// Serial number to device index for the trackers connected this frame.
        /// </summary>
        private Dictionary<string, int> _trackersList = new Dictionary<string, int>();
        /// <summary>
        /// Every tracker seen so far, one entry per serial; entries are turned off, not removed,
        /// when their device goes away.
        /// </summary>
        private List<Tracker> _detectedTrackers = new List<Tracker>();

        [Space(10)]
        public bool canOverrideDevice = true;
        /// <summary>
        /// True when at least as many active trackers are detected as there are slots.
        /// </summary>
        private bool _enoughTrackerDetected = false;
        /// <summary>
        /// Slots addressed by index through GetTracker and related calls; an empty ID means the
        /// slot is unassigned.
        /// </summary>
        private List<Tracker> _usedTrackers = new List<Tracker>();
        public int numberOfTrackersNeeded;
        public GameObject template_TrackerGameObject;
        public Transform parentOfGenereated_TrackerGameObject;

        // Start is called before the first frame update
        void Awake()
        {
            // The first manager to wake is kept; later ones destroy their GameObject.
            if (instance == null || instance == this)
            {
                instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
            DontDestroyOnLoad(gameObject);
        }

        void Start()
        {
            _usedTrackers = new List<Tracker>();
            // Creates numberOfTrackersNeeded empty slots and fills them from trackers that are
            // already connected.
            StartUsingTrackers(numberOfTrackersNeeded);
        }

        // Update is called once per frame
        void Update()
        {
            // The order matters: names, then the serial-to-index map, then the detected list, then
            // slot assignment, so OverrideByTracker works from this frame's state.
            _devicesList = GetSteamVRDevicesName();
            _trackersList = GetTrackersIndexes(_devicesList);

            UpdateTrackerList(_trackersList);

            UpdateUsedTrackerList(_detectedTrackers);

            OverrideByTracker.sceneElements.RemoveAll(x => x == null);
            foreach (OverrideByTracker sceneElement in OverrideByTracker.sceneElements)
            {
                sceneElement.UpdateFromTrackerManager();
            }
        }

        List<string> GetSteamVRDevicesName()
        {
            List<string> deviceNameList = new List<String>();
            // Only device indexes 0 to 15 are scanned.
            for (uint k = 0; k < 16; k++)
            {
                ETrackedPropertyError error = ETrackedPropertyError.TrackedProp_Success;
                System.Text.StringBuilder str_trackerNameSuffix = new System.Text.StringBuilder(64);
                OpenVR.System.GetStringTrackedDeviceProperty(
                    k,
                    ETrackedDeviceProperty.Prop_RenderModelName_String,
                    str_trackerNameSuffix,
                    64,
                    ref error);
                // An empty slot keeps its place, so a name's position is its device index.
                deviceNameList.Add(str_trackerNameSuffix.ToString());
            }
            return deviceNameList;
        }

        /// <summary>
        /// Maps serial number to device index for connected tracker devices; an empty or missing
        /// name list is read again from OpenVR.
        /// </summary>
        Dictionary<string, int> GetTrackersIndexes(List<string> names = null)
        {
            Dictionary<string, int> trackersIndexes = new Dictionary<string, int>();
            if (names == null || names.Count == 0)
            {
                names = GetSteamVRDevicesName();
            }
            for (int i = 0; i < names.Count; i++)
            {
                // The name test looks for a substring, so any render model name containing
                // "tracker" qualifies except exactly "generic_tracker".
                if (names[i].Contains("tracker") && names[i] != "generic_tracker" && IsDeviceConnected((uint)i))
                {
                    // Dictionary.Add throws ArgumentException if two connected devices report the
                    // same serial.
                    trackersIndexes.Add(GetSteamVRDeviceID((uint)i), i);
                }
            }
            return trackersIndexes;
        }

        string GetSteamVRDeviceID(uint index)
        {
            ETrackedPropertyError error = ETrackedPropertyError.TrackedProp_Success;
            // Reads the device serial, which serves as a tracker's stable ID across index changes.
            System.Text.StringBuilder str_serialNumber = new System.Text.StringBuilder(32768);
            OpenVR.System.GetStringTrackedDeviceProperty(
                index,
                ETrackedDeviceProperty.Prop_SerialNumber_String,
                str_serialNumber,
                32768,
                ref error);
            return str_serialNumber.ToString();
        }

        bool IsDeviceConnected(uint index)
        {
            return OpenVR.System.IsTrackedDeviceConnected(index);
        }

        /// <summary>
        /// The first pass adds new serials or updates the index of known ones; the second turns off
        /// every known tracker that is missing this frame or no longer connected.
        /// </summary>
        void UpdateTrackerList(Dictionary<string, int> trackersList)
        {
            foreach (KeyValuePair<string, int> tracker in trackersList)
            {
                string trackerID = tracker.Key;
                int trackerIndex = tracker.Value;

                Tracker detectedTracker = _detectedTrackers.Find(x => x.ID == trackerID);
                if (detectedTracker == null)
                {
                    NewTrackerDetected(trackerID, trackerIndex);
                }
                else
                {
                    detectedTracker.SetIndex(trackerIndex);
                }
            }

            foreach (var detectedTracker in _detectedTrackers)
            {
                if (!(trackersList.ContainsKey(detectedTracker.ID) && detectedTracker.IsConnected()))
                {
                    detectedTracker.TurnOff();
                }
            }
        }

        void NewTrackerDetected(string trackerID, int trackerIndex)
        {
            // A new tracker gets a copy of the template under the configured parent, named after
            // its serial, with a SteamVR_TrackedObject set to its device index.
            var trackerGameObject = Instantiate(template_TrackerGameObject, parentOfGenereated_TrackerGameObject);
            trackerGameObject.name = "Tracker_" + trackerID;
            var trackerObj = trackerGameObject.GetComponent<SteamVR_TrackedObject>() ?? trackerGameObject.AddComponent<SteamVR_TrackedObject>();
            trackerObj.SetDeviceIndex(trackerIndex);

            _detectedTrackers.Add(new Tracker(trackerID, trackerIndex, trackerGameObject.transform));
        }


        public void StartUsingTrackers(int count, string[] parameters = null)
        {
            Debug.Log("<b><color=#35C2FF>[TrackersManager]</color></b> Start Using Trackers : " + count);
            // Earlier assignments are discarded, so trackers may end up in different slots after
            // this call.
            _usedTrackers.Clear();
            for (int i = 0; i < count; i++)
            {
                _usedTrackers.Add(new Tracker("", -1, null));
            }
            _devicesList = GetSteamVRDevicesName();
            _trackersList = GetTrackersIndexes(_devicesList);
            // Runs one full detection and assignment pass now instead of waiting for Update.
            UpdateTrackerList(_trackersList);
            //Update Devices and find tracker

            var allTrackersAssigned = UpdateUsedTrackerList(_detectedTrackers);
            Debug.Log("<b><color=#35C2FF>[TrackersManager]</color></b> Trackers manager initilised : " + allTrackersAssigned);
        }
        public bool AreAllTrackersConnected(string[] parameters = null)
        {
            // Reflects the last UpdateUsedTrackerList call, that is, whether enough trackers were
            // active, not whether each slot is filled.
            return _enoughTrackerDetected;
        }

        /// <summary>
        /// Null for an out-of-range or never-assigned slot; an assigned slot is returned even while
        /// its device is gone, so callers check IsActive and IsConnected.
        /// </summary>
        public Tracker GetTracker(int index, string[] parameters = null)
        {
            if (index < 0 || index >= _usedTrackers.Count)
            {
                return null;
            }
            if (_usedTrackers[index].ID == "")
            {
                return null;
            }
            return _usedTrackers[index];
        }
        public bool IsTrackerConnected(int index, string[] parameters = null)
        {
            if (index < 0 || index >= _usedTrackers.Count)
            {
                return false;
            }
            if (_usedTrackers[index].ID == "" || !_usedTrackers[index].IsActive() || !_usedTrackers[index].IsConnected())
            {
                return false;
            }
            return true;
        }
        public Transform GetTrackerTransform(int index, string[] parameters = null)
        {
            Tracker tracker = GetTracker(index);
            if (tracker != null)
            {
                return tracker.transform;
            }
            return null;
        }

        public List<Tracker> GetTrackers(string[] parameters = null)
        {
            // Returns the live slot list, so callers see later reassignments.
            return _usedTrackers;
        }

        public List<String> GetDetectedDevicesList()
        {
            return _devicesList;
        }
        public List<Tracker> GetSawTrackerList()
        {
            return _detectedTrackers;
        }


        public static void StartUsingTrackers(int count)
        {
            // The static wrappers forward to instance and need Awake to have run.
            instance.StartUsingTrackers(count, null);
        }
        public static bool AreAllTrackersConnected()
        {
            return instance.AreAllTrackersConnected(null);
        }

        public static Tracker GetTracker(int index)
        {
            return instance.GetTracker(index, null);
        }
        public static bool IsTrackerConnected(int index)
        {
            return instance.IsTrackerConnected(index, null);
        }
        public static Transform GetTrackerTransform(int index)
        {
            return instance.GetTrackerTransform(index, null);
        }

        public static List<Tracker> GetTrackers()
        {
            return instance.GetTrackers(null);
        }
        public static List<Tracker> GetActiveTrackers()
        {
            // Slots that currently have a known index and a live OpenVR connection.
            return instance.GetTrackers(null).FindAll(x => x.IsActive() && x.IsConnected());
        }


        /// <summary>
        /// Fills slots in three passes and returns whether every slot ends up active. With two
        /// slots, slot 0 holding serial A, slot 1 empty, and trackers A and B active, the first
        /// pass refreshes slot 0's index from A and takes A out of the pool. The second pass gives
        /// slot 1 tracker B, and the result is true. If A later disconnects, slot 0 goes inactive
        /// with nothing left in the pool, so the result is false.
        /// </summary>
        private bool UpdateUsedTrackerList(List<Tracker> detectedTrackers)
        {
            // With no slots there is nothing to fill, and _enoughTrackerDetected is left
            // unchanged.
            if (_usedTrackers.Count == 0)
            {
                return true;
            }
            // Pool of candidates: detected trackers that currently have an index.
            List<Tracker> aviableTrackers = detectedTrackers.FindAll(x => x.IsActive());
            _enoughTrackerDetected = (detectedTrackers.FindAll(x => x.IsActive()).Count >= _usedTrackers.Count);
            //Find Used trackers in SawTrackers (all connected by default)
            foreach (Tracker usedtracker in _usedTrackers)
            {
                // Matching by serial keeps a slot on the same device when its OpenVR index
                // changes; a match that is turned off sets the slot's index to -1.
                var tracker = detectedTrackers.Find(x => x.ID == usedtracker.ID);
                if (tracker != null)
                {
                    usedtracker.SetIndex(tracker.SteamVR_Index);
                    // A claimed tracker leaves the pool, so no two slots share one.
                    aviableTrackers.Remove(tracker);
                }
            }
            //If tracker not found, assign an available tracker
            foreach (Tracker usedtracker in _usedTrackers)
            {
                // Only never-assigned slots are filled here; a slot whose tracker went away keeps
                // its ID.
                if (usedtracker.ID == "")
                {
                    if (aviableTrackers.Count > 0)
                    {
                        usedtracker.ID = aviableTrackers[0].ID;
                        usedtracker.SetIndex(aviableTrackers[0].SteamVR_Index);
                        // The slot shares the detected tracker's GameObject, so OverrideByTracker
                        // parents under the object that follows that device.
                        usedtracker.transform = aviableTrackers[0].transform;
                        aviableTrackers.RemoveAt(0);
                    }
                }
            }
            //Check if yes or no all of the trackers are connected
            if (_usedTrackers.FindAll(x => !x.IsActive()).Count == 0)
            {

                return true;
            }
            else
            {
                if (canOverrideDevice)
                {
                    // Slots whose device went away are given leftover trackers and lose their
                    // previous serial.
                    foreach (Tracker usedtracker in _usedTrackers.FindAll(x => !x.IsActive()))
                    {
                        if (aviableTrackers.Count > 0)
                        {
                            usedtracker.ID = aviableTrackers[0].ID;
                            usedtracker.transform = aviableTrackers[0].transform;
                            usedtracker.SetIndex(aviableTrackers[0].SteamVR_Index);
                            aviableTrackers.RemoveAt(0);
                        }
                    }
                    // True only if the pool covered every inactive slot.
                    return (_usedTrackers.FindAll(x => !x.IsActive()).Count == 0);
                }
            }
            return false;
        }
        public List<Tracker> GetUsedTrackersList()
        {
            return _usedTrackers;
        }
    }
}
