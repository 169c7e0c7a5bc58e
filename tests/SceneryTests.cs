/*
 * Drives the game scene frame by frame through the Host's Engine and checks its scenery: terrain
 * chunks that scroll with the door speed and stop on pause, the ocean shader vectors, the
 * time-of-day fades of lights, sounds, particles and renderers, a sky setting text and the
 * recentering components that turn and place the camera rig. Most tests begin with LoadGame, which
 * pauses the game, registers and loads the scene and runs one frame before anything is asserted.
 * The fixture captures three shared static Variables when xUnit constructs it for each test and
 * writes them back on disposal, so one test's speed, height or pause doesn't leak into the next.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SceneryTests : Host, IDisposable
    {
        /// <summary>
        /// Snapshot of the static settings taken at construction, before the test body runs, so
        /// Dispose can restore whatever the test changed.
        /// </summary>
        readonly float speedDoors = Variables.speedDoors, offsetHeight = Variables.offsetHeight;
        readonly bool paused = Variables.gameIsPaused;

        /// <summary>
        /// Restores the captured Variables first, then calls Host's own public Dispose; this
        /// explicit interface method can't call itself by that name.
        /// </summary>
        void IDisposable.Dispose()
        {
            Variables.speedDoors = speedDoors; Variables.offsetHeight = offsetHeight; Variables.gameIsPaused = paused;
            Dispose();
        }

        /// <summary>
        /// Looked up by name on every access, so after Engine.Reset or a new scene load these
        /// resolve to the new scene's objects instead of a destroyed one.
        /// </summary>
        static Transform Rig => GameObject.Find("CameraRig").transform;
        static Transform Head => Rig.Find("Camera");
        static T Part<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();
        /// <summary>
        /// Uses Unity's Vector3 ==, which compares with a small tolerance rather than exactly, and
        /// prints both vectors when it fails.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual) => Assert.True(expected == actual, expected + " vs " + actual);
        /// <summary>
        /// Signed yaw in -180..180: an eulerAngles.y of 330 gives -30, so a check against 0 passes
        /// for a small turn to either side.
        /// </summary>
        static float Yaw(Transform t) => Mathf.DeltaAngle(0f, t.eulerAngles.y);

        static void LoadGame()
        {
            // Set before the load so the first frame scrolls nothing; tests that need motion
            // unpause explicitly.
            Variables.gameIsPaused = true;
            Scenes.RegisterBehindLicence();
            Engine.LoadScene(Scenes.GameIndex);
            Engine.Step(1);                 // Start (the door game's panel pauses the game)
        }

        /// <summary>
        /// Highest number after the CreatedChunk_ prefix among the container's children, plus one:
        /// with CreatedChunk_13 as the newest it returns 14, the count of chunks created since the
        /// start, even after older ones were destroyed. A child whose name has no number after the
        /// prefix makes int.Parse throw.
        /// </summary>
        static int Spawned(InfiniteTerrainSpawner s) =>
            s.chunksContainer.Cast<Transform>().Max(c => int.Parse(c.name.Substring("CreatedChunk_".Length))) + 1;

        [Fact]
        public void WorldScrollsWithTheDoorSpeedAndFreezesOnPause()
        {
            LoadGame();
            InfiniteTerrainSpawner terrain = Scenes.SceneryTerrain;
            Assert.Equal(10, terrain.chunksContainer.childCount);   // -60 to 120, a chunk every 20
            Variables.gameIsPaused = false;
            Variables.speedDoors = 0.45f;
            Engine.Step(600);                                      // 10 s at 0.45·15 = 6.75 a second in the container

            // Both movers run at the door speed times 225, so 0.45 gives 101.25.
            Assert.Equal(0.45f * 225f, terrain.movementSpeed, 3);
            Assert.Equal(0.45f * 225f, Scenes.SceneryDecoration.movementSpeed, 3);
            Assert.Equal(10 + 4, Spawned(terrain));                 // one ahead each 20 passed, from the start
            Assert.Equal(11, terrain.chunksContainer.childCount);   // three gone behind -80
            Assert.All(terrain.chunksContainer.Cast<Transform>(), c => Assert.InRange(c.localPosition.z, -80f, 140f));
            // While running the ocean's WaveSpeed holds 10 in y and w, and its _Offset y has moved
            // 6.75 a second for 10 s, giving -67.5.
            Assert.Equal(new Vector4(0f, 10f, 0f, 10f), Scenes.SceneryOcean.GetVector("WaveSpeed"));
            Assert.Equal(-67.5f, Scenes.SceneryOcean.GetVector("_Offset").y, 2);

            Variables.speedDoors = 0.9f;                            // twice as fast: twice the chunks
            Engine.Step(600);
            // Another 10 s at 13.5 a second covers 135 units, about seven more chunks at one every
            // 20, for 21 created in all while the container still holds 11.
            Assert.Equal(10 + 11, Spawned(terrain));
            Assert.Equal(11, terrain.chunksContainer.childCount);

            // Once paused, the first chunk's z and the ocean offset read before the 60 frames must
            // be unchanged after them, and WaveSpeed drops to zero.
            Variables.gameIsPaused = true;
            float first = terrain.chunksContainer.GetChild(0).localPosition.z;
            Vector4 offset = Scenes.SceneryOcean.GetVector("_Offset");
            Engine.Step(60);
            Assert.Equal(first, terrain.chunksContainer.GetChild(0).localPosition.z);
            Assert.Equal(new Vector4(0f, 0f, 0f, 0f), Scenes.SceneryOcean.GetVector("WaveSpeed"));
            Assert.Equal(offset, Scenes.SceneryOcean.GetVector("_Offset"));

            // The propeller spins 200° a second, the engine pitch wanders within its range, and
            // the backdrop follows the camera sideways.
            Assert.NotEqual(0f, GameObject.Find("Propeller").transform.localEulerAngles.z);
            AudioSource engine = Part<AudioSource>("EngineSound");
            // The pitch is read, one frame run and compared: it must change every frame and stay
            // within 0.8 to 1.2.
            float pitch = engine.pitch;
            Engine.Step(1);
            Assert.NotEqual(pitch, engine.pitch);
            Assert.InRange(engine.pitch, 0.8f, 1.2f);
            Transform horizon = GameObject.Find("Horizon").transform;
            // Sideways distance from the head to the horizon before the head moves 0.5; after one
            // frame it must be the same to three decimals.
            float x = horizon.position.x - Head.position.x;
            Head.localPosition += new Vector3(0.5f, 0f, 0f);
            Engine.Step(1);
            Assert.Equal(x, horizon.position.x - Head.position.x, 3);
        }

        [Fact]
        public void TimeOfDayFadesLightsSoundsParticlesAndSwitchesRenderers()
        {
            LoadGame();
            Engine.Step(90);                                        // past the 1 s fade at noon
            Assert.Equal(12f, Scenes.ScenerySky.Cycle.Hour);
            Assert.Equal(1.2f, Part<Light>("Sun").intensity, 3);
            Assert.False(Part<Light>("Moon").enabled);
            Assert.Equal(1f, Part<Light>("Ambient Light").intensity, 3);
            Assert.Equal(0.8f, Part<AudioSource>("Seagulls").volume, 3);
            Assert.False(Part<AudioSource>("Crickets").enabled);
            Assert.Equal(5f, Part<ParticleSystem>("Birds").emissionRate, 3);
            Assert.Equal(0f, Part<ParticleSystem>("Fireflies").emissionRate);
            Assert.True(Part<Renderer>("Sun Disc").enabled);
            Assert.False(Part<Renderer>("Stars").enabled);

            // Setting the hour directly jumps to night: the renderers switch on the next frame,
            // while the lights and sounds fade over about a second of frames.
            Scenes.ScenerySky.Cycle.Hour = 22f;
            Engine.Step(30);                                        // half way through the fades
            // Halfway, 30 of 60 frames: the sun going from 1.2 to 0 is near 0.6 and the moon going
            // from 0 to 0.3 near 0.15, checked to one decimal.
            Assert.Equal(0.6f, Part<Light>("Sun").intensity, 1);
            Assert.Equal(0.15f, Part<Light>("Moon").intensity, 1);
            Assert.False(Part<Renderer>("Sun Disc").enabled);
            Assert.True(Part<Renderer>("Stars").enabled);
            Engine.Step(60);
            // A fade that reaches zero disables its component rather than leaving it at 0; the
            // night values are then full: moon 0.3, crickets 0.5, fireflies 20.
            Assert.False(Part<Light>("Sun").enabled);
            Assert.Equal(0.3f, Part<Light>("Moon").intensity, 3);
            Assert.False(Part<AudioSource>("Seagulls").enabled);
            Assert.Equal(0.5f, Part<AudioSource>("Crickets").volume, 3);
            Assert.Equal(20f, Part<ParticleSystem>("Fireflies").emissionRate, 3);
            Assert.Equal(0f, Part<ParticleSystem>("Birds").emissionRate, 3);
            Assert.Equal(0.074f, Part<AudioSource>("Wind").volume, 3);      // curve 0-1-0 over the day
            Assert.Equal(0.074f, Part<ParticleSystem>("Haze").emissionRate, 3);

            Scenes.ScenerySky.Cycle.Hour = 0f;                             // the curves' zero turns them off
            Engine.Step(1);
            Assert.False(Part<Light>("Ambient Light").enabled);
            Assert.False(Part<AudioSource>("Wind").enabled);
        }

        [Fact]
        public void DayAndNightSwitchAtTheSkysHoursAndALoadedFileMovesThem()
        {
            LoadGame();
            Renderer day = Part<Renderer>("Sun Disc"), night = Part<Renderer>("Stars");
            // Each pair is an hour and whether it counts as day; 6 is day and 18 is night, so the
            // day runs from 6 inclusive to 18 exclusive.
            foreach (var (hour, isDay) in new[] { (5.99f, false), (6f, true), (17.99f, true), (18f, false) })
            {
                Scenes.ScenerySky.Cycle.Hour = hour;
                Engine.Step(1);
                Assert.True(day.enabled == isDay && night.enabled == !isDay, "hour " + hour);
            }

            // A reset and fresh load so the sky loader reads its text asset, which is set after
            // the load but before the first frame runs.
            Engine.Reset();
            Scenes.RegisterBehindLicence();
            Engine.LoadScene(Scenes.GameIndex);
            // Sets the hour to 6.5 and moves sunrise to 7 and sunset to 20; the last line's value
            // is not a number.
            Scenes.ScenerySkyLoader.textAsset = new TextAsset("Cycle.Hour=6.5\nSunriseTime=7\nSunsetTime: 20 // summer\nCycle.Hour=late\n");
            Engine.Step(1);
            Assert.Equal(6.5f, Scenes.ScenerySky.Cycle.Hour);              // the bad line changes nothing
            // Stars still on at 6.5 shows sunrise moved from 6 to 7; setting 7 turns the sun disc
            // on.
            Assert.True(Part<Renderer>("Stars").enabled);
            Scenes.ScenerySky.Cycle.Hour = 7f;
            Engine.Step(1);
            Assert.True(Part<Renderer>("Sun Disc").enabled);
        }

        [Fact]
        public void ResetViewTurnsTheRigAndCameraHeightPlacesItOverTheView()
        {
            LoadGame();
            // Counts each invocation of the reset view's callback, so the test can wait for a
            // recenter and count later ones.
            int recentered = 0;
            Scenes.SceneryResetView.callback.AddListener(() => recentered++);
            Variables.offsetHeight = 20f;
            Head.localPosition = new Vector3(0.3f, 1.6f, 0.2f);
            Head.localRotation = Quaternion.Euler(0f, 30f, 0f);
            // Waits up to 2 s of frames for the first recenter. With the head yawed 30°, the rig
            // turns to 330° so the head's world yaw is 0, and the rig moves so the head stands
            // over the world origin.
            Assert.True(Engine.StepUntil(() => recentered == 1, 2f));   // a second after start
            Assert.Equal(330f, Rig.eulerAngles.y, 2);
            Assert.Equal(0f, Yaw(Head), 2);
            Assert.Equal(0f, Head.position.x, 4);                   // head above the origin
            Assert.Equal(0f, Head.position.z, 4);
            Assert.True(Logged("Seat recentered!"));

            Engine.Step(1);                                          // then the view, minus the head's offset
            Vector3 view = GameObject.Find("View_Behind").transform.position;
            // The expected rig position subtracts the head's local x and z from the view point and
            // lowers it by the head's local height 1.6, less 0.2, so the head ends 0.2 above the
            // view.
            Near(view + new Vector3(-0.3f, 0.2f - 1.6f, -0.2f), Rig.position);
            // The score's vertical offset takes the rig's height.
            Assert.Equal(Rig.position.y, Variables.offsetYScore);

            Head.localRotation = Quaternion.Euler(0f, 75f, 0f);
            Head.localPosition = new Vector3(-0.4f, 1.5f, 0.1f);
            // C and joystick button 7 both trigger a recenter, each counted once by the listener.
            Input.Tap(KeyCode.C);
            Engine.Step(1);
            Assert.Equal(2, recentered);
            Assert.Equal(0f, Yaw(Head), 2);
            Engine.Step(1);
            // Same rule for the new local offset (-0.4, 1.5, 0.1): x and z negated, height 0.2 -
            // 1.5.
            Near(view + new Vector3(0.4f, 0.2f - 1.5f, -0.1f), Rig.position);

            Head.localRotation = Quaternion.Euler(0f, 10f, 0f);
            Input.Tap(KeyCode.JoystickButton7);
            Engine.Step(1);
            Assert.Equal(3, recentered);
            Assert.Equal(0f, Yaw(Head), 2);
        }

        [Fact]
        public void SteamVRRecenterPutsTheHeadAtTheOriginAtScreenHeightInSecondScreenMode()
        {
            // Four cases: no settings file, false, true, and a value that isn't a bool.
            foreach (string setting in new[] { null, "enableSecondScreenDisplay=false", "enableSecondScreenDisplay=true", "enableSecondScreenDisplay=yes" })
            {
                Engine.Reset();
                Log.Clear();
                // settings.cfg in the working folder is written or deleted before each load so the
                // recenterer reads this case's setting when the scene starts.
                if (setting == null) File.Delete("settings.cfg"); else File.WriteAllText("settings.cfg", setting + "\n");
                LoadGame();
                Scenes.SceneryCameraHeight.enabled = Scenes.SceneryResetView.enabled = false;   // the scene's other recenterer
                Head.localPosition = new Vector3(0.3f, 1.6f, 0.2f);
                Head.localRotation = Quaternion.Euler(10f, -40f, 0f);
                Scenes.ScenerySteamVR.enabled = true;
                Engine.Step(1);                                      // recenters at start

                Assert.Equal(0f, Yaw(Head), 2);
                // For the unparsable value only the logged error is checked after the yaw, and the
                // loop goes on to the next case.
                if (setting == "enableSecondScreenDisplay=yes")
                {
                    Assert.True(Logged("Can't parse argument to bool"));    // turned, not moved
                    continue;
                }
                bool screen = setting == "enableSecondScreenDisplay=true";
                // Second screen mode lifts the rig to 1.7; otherwise it stays at 0, and the head
                // sits over the origin either way.
                Assert.Equal(screen ? 1.7f : 0f, Rig.position.y, 4);
                Assert.Equal(0f, Head.position.x, 4);
                Assert.Equal(0f, Head.position.z, 4);
                // The stored recentered height is the head's world height after the move.
                Assert.Equal(Head.position.y, SteamVR_Recenter.CurrentRecenteredHeight);

                Head.localPosition = new Vector3(-1f, 1.2f, 0.5f);
                Input.Tap(KeyCode.C);
                Engine.Step(1);
                // A second recenter with C moves the head back over the origin, its new local
                // height 1.2 on top of the rig's height.
                Near(new Vector3(0f, (screen ? 1.7f : 0f) + 1.2f, 0f), Head.position);
            }
        }

        [Fact]
        public void RecenterManagerFacesTheHeadForwardAtTheOriginAndCallsBack()
        {
            // Loaded without LoadGame's pause or its frame, so the head height read next is the
            // one before any Update ran.
            Scenes.RegisterBehindLicence();
            Engine.LoadScene(Scenes.GameIndex);
            float feet = Head.position.y;                            // the head's height when the scene woke
            Scenes.SceneryCameraHeight.enabled = Scenes.SceneryResetView.enabled = false;
            int called = 0;
            Scenes.SceneryRecenterManager.recenterCallbacks.AddListener(() => called++);
            Head.localPosition = new Vector3(0.3f, 1.6f, 0.2f);
            Head.localRotation = Quaternion.Euler(0f, 30f, 0f);
            // Enabled only now, so its first frame recenters once and the listener counts 1.
            Scenes.SceneryRecenterManager.enabled = true;
            Engine.Step(1);
            Assert.Equal(1, called);
            Assert.Equal(0f, Yaw(Head), 2);
            Near(new Vector3(0f, feet + 1.6f, 0f), Head.position);

            Head.localRotation = Quaternion.Euler(0f, -50f, 0f);
            // A direct call works at once: the count and the pose are right without stepping a
            // frame.
            Scenes.SceneryRecenterManager.Recenter();
            Assert.Equal(2, called);
            Assert.Equal(0f, Yaw(Head), 2);
            Assert.Equal(0f, Head.position.x, 4);
            Assert.Equal(0f, Head.position.z, 4);

            Head.localRotation = Quaternion.Euler(-40f, 20f, 0f);      // looking up: only the yaw is turned away
            Scenes.SceneryRecenterManager.Recenter();
            Assert.Equal(0f, Yaw(Head), 2);
        }

        [Fact]
        public void LIVOffsetZeroesItsChildrenAndMovesWithTheAxes()
        {
            LoadGame();
            Transform liv = Scenes.SceneryLIV.transform, livCamera = liv.Find("LIV Camera");
            // The child is moved off zero so the next frames show the offset component putting it
            // back.
            livCamera.localPosition = new Vector3(1f, 2f, 3f);
            Input.SetAxis("Horizontal", 1f);
            Input.SetAxis("Vertical", -0.5f);
            // Three frames with Horizontal held at 1 bring the offset x to 3, one a frame, while
            // the transform still holds 2.
            Engine.Step(3);
            Near(Vector3.zero, livCamera.localPosition);
            Near(new Vector3(3f, -0.5f, -1f), Scenes.SceneryLIV.offset);
            Near(new Vector3(2f, 0f, -1f), liv.localPosition);      // the offset of the frame before
        }
    }
}
