// The VR trackers of scene 0: the SteamVR stand-in's device slots come from a devices file in the
// test's own directory, rewritten to connect and disconnect devices.
using System;
using System.IO;
using LorreNix.TrackerManager;
using UnityEngine;
using Valve.VR;
using Xunit;
using static Example.Scenes;

namespace Tests
{
    public class TrackerTests : Host, IDisposable
    {
        /// <summary>
        /// Each line gives a device slot, a model, a serial and a pose. Slot 1 is left out on
        /// purpose, and the two Vive tracker lines differ only in serial, slot and pose.
        /// </summary>
        const string Headset = "0 model=generic_hmd serial=HMD-0001 pos=0,1.7,0\n";
        const string Tracker2 = "2 model={htc}vr_tracker_vive_1_0 serial=LHR-0002 pos=0,1.1,-0.2 rot=0,0,20\n";
        const string Tracker3 = "3 model={htc}vr_tracker_vive_1_0 serial=LHR-0003 pos=0.3,1,0\n";

        public TrackerTests()
        {
            // Every test reads and writes its own devices file, inside the directory the host
            // gives it.
            DevicesFile.Path = Path.Combine(Dir, "devices.txt");
        }

        public new void Dispose()
        {
            // The path is cleared before the host's own disposal runs.
            DevicesFile.Path = null;
            base.Dispose();
        }

        /// <summary>Writes the devices file, has the stand-in read it, and runs a few frames.</summary>
        static void Devices(string lines)
        {
            File.WriteAllText(DevicesFile.Path, lines);
            DevicesFile.Reload();
            Engine.Step(3);
        }

        /// <summary>
        /// The devices file is written and reloaded before the menu scene loads, so the manager
        /// finds these devices on its first frames. The count of needed trackers is set after the
        /// load and before the frames run; it defaults to one.
        /// </summary>
        static void Start(string lines, int needed = 1)
        {
            File.WriteAllText(DevicesFile.Path, lines);
            DevicesFile.Reload();
            RegisterBehindLicence();
            Engine.LoadScene(MenuIndex);
            Trackers.numberOfTrackersNeeded = needed;
            Engine.Step(3);
        }

        [Fact]
        public void ManagerKeysTrackersBySerialPastAnEmptySlotAndTurnsOffTheDisconnected()
        {
            // Slot 1 is empty: the tracker in slot 2 must keep index 2 and its own serial.
            Start(Headset + Tracker2 + Tracker3);
            Tracker used = TrackersManager.GetTracker(0);
            Assert.Equal("LHR-0002", used.ID);
            Assert.Equal(2, used.SteamVR_Index);
            Assert.True(TrackersManager.IsTrackerConnected(0));
            Assert.True(TrackersManager.AreAllTrackersConnected());
            Assert.Single(TrackersManager.GetActiveTrackers());
            // Both Vive trackers are seen, but only one is used, because one tracker is needed.
            Assert.Equal(2, Trackers.GetSawTrackerList().Count);

            // Each generated object is named "Tracker_" followed by the serial.
            Transform generated = Trackers.parentOfGenereated_TrackerGameObject.Find("Tracker_LHR-0002");
            Assert.Same(generated, TrackersManager.GetTrackerTransform(0));
            // The tracked object's index comes from the slot number in the devices file, not from
            // the tracker's place in the list.
            Assert.Equal(SteamVR_TrackedObject.EIndex.Device2, generated.GetComponent<SteamVR_TrackedObject>().index);
            Near(new Vector3(0, 1.1f, -0.2f), generated.position);

            // The trackers go with the manager to the next scene.
            Engine.LoadScene(FileDialogsIndex);
            Engine.Step(2);
            Assert.True(generated != null && generated.gameObject.activeInHierarchy);

            // Putting " connected=0" in front of " pos" marks the device as disconnected and keeps
            // every other field the same.
            Devices(Headset + Tracker2.Replace(" pos", " connected=0 pos") + Tracker3);
            Assert.False(generated.gameObject.activeSelf);
            // A disconnected tracker stays in the seen list with an index of -1.
            Assert.Equal(-1, Trackers.GetSawTrackerList().Find(t => t.ID == "LHR-0002").SteamVR_Index);
        }

        [Fact]
        public void BackTrackerDestroyedWithTheMenuNoLongerFollowsATracker()
        {
            Start(Headset);
            Engine.LoadScene(FileDialogsIndex);
            Engine.Step(2);
            Devices(Headset + Tracker2);
            // The back tracker was destroyed with the menu, so nothing but the tracker's model is
            // parented under it.
            Assert.Equal(1, Trackers.parentOfGenereated_TrackerGameObject.Find("Tracker_LHR-0002").childCount);   // its model only
        }

        [Fact]
        public void OverriddenObjectFollowsItsTrackerAndShowsOnlyWhileTracked()
        {
            Start(Headset + Tracker2);
            BackTracker.deltaPosition = new Vector3(0, 0, 0.1f);
            BackTracker.deltaRotation = new Vector3(0, 90, 0);
            Engine.Step(2);
            Transform back = BackTracker.transform;
            Assert.Same(TrackersManager.GetTrackerTransform(0), back.parent);
            // The tracker's roll of 20 degrees turns about z, so it leaves the 0.1 z offset
            // unchanged. The tracker at (0,1.1,-0.2) plus (0,0,0.1) gives (0,1.1,-0.1).
            Near(new Vector3(0, 1.1f, -0.1f), back.position);
            // The world rotation is the tracker's rotation followed by the delta rotation.
            Assert.True(Quaternion.Angle(Quaternion.Euler(0, 0, 20) * Quaternion.Euler(0, 90, 0), back.rotation) < 0.01f);
            // The pose component is switched off while the object follows a tracker. It is
            // switched back on once the object returns to "VR Devices".
            Assert.False(BackTracker.GetComponent<SteamVR_Behaviour_Pose>().enabled);
            Assert.True(BackTrackerShown.objets[0].activeSelf);
            Assert.False(LeftControllerShown.objets[0].activeSelf);

            // The controller in slot 5 has the LeftHand role, so the left controller's object is
            // shown.
            Devices(Headset + Tracker2.Replace(" pos", " connected=0 pos") + "5 model=controller serial=C-5 role=LeftHand\n");
            Assert.Equal("VR Devices", back.parent.name);
            Assert.True(BackTracker.GetComponent<SteamVR_Behaviour_Pose>().enabled);
            Assert.False(BackTrackerShown.objets[0].activeSelf);
            Assert.True(LeftControllerShown.objets[0].activeSelf);
        }

        [Fact]
        public void BackModeOfTheGameReadsTheTrackerTheManagerHandsOn()
        {
            // The mode is static and lives past this test, so it is restored in the finally block.
            Variables.Mode mode = Variables.mode;
            try
            {
                Start(Headset + Tracker2);
                Variables.mode = Variables.Mode.Back;
                Engine.LoadScene(GameIndex);
                Engine.Step(3);
                Assert.Same(TrackersManager.GetTrackerTransform(0), GameBackTracker.transform.parent);
                // A tracker roll of 20 degrees reads back as an angle of -20.
                Assert.Equal(-20f, Variables.angleTracker, 3);   // the tracker's own roll, not the head's sign
                GameHeadManager.CalibrationTracker();
                Engine.Step(3);
                Assert.Equal(0f, Variables.angleTracker, 3);
            }
            finally { Variables.mode = mode; }
        }

        [Fact]
        public void DisconnectedUsedTrackerIsReplacedOnlyWhenOverridingIsAllowed()
        {
            Start(Headset + Tracker2 + Tracker3);
            // Overriding is allowed by default, so the free tracker in slot 3 takes the place of
            // the disconnected one. The back object moves with it to (0.3,1,0).
            Devices(Headset + Tracker2.Replace(" pos", " connected=0 pos") + Tracker3);
            Tracker used = TrackersManager.GetTracker(0);
            Assert.Equal("LHR-0003", used.ID);
            Assert.Equal(3, used.SteamVR_Index);
            Assert.Equal("Tracker_LHR-0003", used.transform.name);
            Near(new Vector3(0.3f, 1, 0), BackTracker.transform.position);

            Trackers.canOverrideDevice = false;
            // With overriding turned off, tracker 3 stays assigned while disconnected. Tracker 2
            // comes back but is not taken in, so no tracker is active.
            Devices(Headset + Tracker2 + Tracker3.Replace(" pos", " connected=0 pos"));
            Assert.Equal("LHR-0003", TrackersManager.GetTracker(0).ID);
            Assert.False(TrackersManager.IsTrackerConnected(0));
            Assert.Empty(TrackersManager.GetActiveTrackers());
            Assert.Equal("VR Devices", BackTracker.transform.parent.name);
        }

        [Fact]
        public void TooFewTrackersLeaveTheRestUnassignedUntilOneComes()
        {
            // A generic tracker and a controller are no trackers for the manager.
            Start(Headset + Tracker2 + "4 model=generic_tracker serial=G-4\n6 model=vr_controller serial=C-6\n", 2);
            Assert.False(TrackersManager.AreAllTrackersConnected());
            Assert.Equal("LHR-0002", TrackersManager.GetTracker(0).ID);
            Assert.Null(TrackersManager.GetTracker(1));
            Assert.False(TrackersManager.IsTrackerConnected(1));
            // An index past the needed count also gives null.
            Assert.Null(TrackersManager.GetTracker(2));
            Assert.Single(Trackers.GetSawTrackerList());

            // When tracker 3 connects, it fills the empty second place.
            Devices(Headset + Tracker2 + Tracker3);
            Assert.True(TrackersManager.AreAllTrackersConnected());
            Assert.Equal("LHR-0003", TrackersManager.GetTracker(1).ID);
            Assert.True(TrackersManager.IsTrackerConnected(1));
        }

        /// <summary>
        /// Vectors within 1e-4 of each other count as equal. If the check fails, the message shows
        /// both values.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-4f, expected + " != " + actual);
    }
}
