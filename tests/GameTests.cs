/*
 * Drives the game scene through public state only. LoadGame sets the static Variables that a menu
 * session would leave, seeds Random, registers the scenes and loads GameIndex. Each test then
 * clicks buttons, taps keys, or turns the head or tracker transforms, and steps frames. It then
 * checks the spawned doors, scores, sounds, UI and active scene. Variables is static and shared
 * across tests, which Host's assembly attribute runs one at a time. For that reason LoadGame
 * rewrites every field these tests depend on before loading.
 */
using System.IO;
using System.Linq;
using Example;
using LorreNix.Parameters;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class GameTests : Host
    {
        /// <summary>Scene 1 as the example builds it, with the session values the menu leaves.</summary>
        static void LoadGame(Variables.Mode mode = Variables.Mode.Head, System.Action setup = null)
        {
            // The setup callback runs after these defaults but before the scene loads, so a test
            // can override any of them and the scene sees the override from its first frame.
            Variables.mode = mode;
            Variables.speedDoors = 0.45f; Variables.restTime = 1; Variables.holdingTime = 3; Variables.marginTime = 1;
            Variables.maxBackAngle = 40; Variables.lastDoorAmplitude = 0; Variables.doorLength = 0; Variables.doorMaxPosition = 1;
            Variables.isTimer = false; Variables.timer = 300; Variables.hasDecor = true; Variables.offsetHeight = 0;
            Variables.horizontalAxe = 0; Variables.angleTracker = 0; Variables.eulerRealTracker = Vector3.zero;
            setup?.Invoke();
            // A fixed seed makes the door sequence repeat from run to run. The tests still accept
            // either side lane, in the x check and in the roll direction.
            Random.InitState(4);
            Scenes.RegisterBehindLicence();
            Engine.LoadScene(Scenes.GameIndex);
            Engine.Step(2);
        }

        static Door[] Doors() => Object.FindObjectsOfType<Door>();
        /// <summary>
        /// Returns null while only centre doors exist, so a non-null result signals that the side
        /// pair has spawned.
        /// </summary>
        static Door SideDoor() => Doors().FirstOrDefault(d => d.lane != Variables.Lane.CENTER);
        /// <summary>
        /// Sounds are found by child name under the spawner. Reading playCount counts how often
        /// each one played.
        /// </summary>
        static AudioSource Sound(string name) => Scenes.GameSpawner.transform.Find(name).GetComponent<AudioSource>();
        /// <summary>
        /// Sets only the z rotation of the head, the roll that Head mode steers from. A positive
        /// angle is a tilt to the left.
        /// </summary>
        static void Roll(float degrees) => Scenes.GameHead.transform.localRotation = Quaternion.Euler(0, 0, degrees);

        [Fact]
        public void StartSpawnsDoorsAndRopesAndPauseHoldsThem()
        {
            LoadGame();
            Variables.restTime = 3;   // long enough for a rope between two centre doors
            // The scene opens paused and empty. Only the Start button begins play and spawning.
            Assert.True(Variables.gameIsPaused);
            Assert.Empty(Doors());

            Scenes.GameStartButton.onClick.Invoke();
            Engine.Step(2);
            Assert.False(Variables.gameIsPaused);
            Assert.False(Scenes.GameStartButton.gameObject.activeSelf);
            Assert.True(Scenes.GamePauseButton.gameObject.activeSelf);
            // Start spawns one centre door and one rope straight away.
            Assert.Single(Doors());
            Assert.Single(Object.FindObjectsOfType<LineRendererCorde>());

            // Second centre door after the rest time (ceil(3 − 1.47) = 2 s), then the side pair.
            Assert.True(Engine.StepUntil(() => Doors().Length == 2, 3));
            Assert.All(Doors(), d => Assert.Equal(Variables.Lane.CENTER, d.lane));
            Assert.True(Engine.StepUntil(() => SideDoor() != null, 3));
            Engine.Step(2);
            Door side = SideDoor();
            Assert.True(side._isTheLastDoor);
            // Side doors sit 3.75 local units from the centre. The sign follows whichever lane the
            // seed produced.
            Assert.Equal(side.lane == Variables.Lane.LEFT ? -3.75f : 3.75f, side.transform.localPosition.x, 3);
            Assert.Equal(2, Object.FindObjectsOfType<LineRendererCorde>().Length);

            // Doors move toward the player at speedDoors·scaleEnvi (local units a second).
            float z = side.transform.localPosition.z;
            Engine.Step(60);
            // Sixty steps make one second here: 120 playing steps read as "2" in the session-time
            // test. The door therefore moves 0.45 × 15 = 6.75 units, checked to one decimal.
            Assert.Equal(z - 0.45f * 15, side.transform.localPosition.z, 1);

            // Pause: nothing moves, nothing spawns; the game goes on where it was after Start.
            Scenes.GamePauseButton.onClick.Invoke();
            Assert.True(Variables.gameIsPaused);
            Assert.True(Scenes.GameStartButton.gameObject.activeSelf);
            int count = Doors().Length;
            z = side.transform.localPosition.z;
            // 300 paused steps is five seconds, longer than the rest time. Any spawn or movement
            // during that time would show that pause had not held.
            Engine.Step(300);
            Assert.Equal(z, side.transform.localPosition.z);
            Assert.Equal(count, Doors().Length);
            Scenes.GameStartButton.onClick.Invoke();
            Assert.True(Engine.StepUntil(() => Doors().Length > count, 3));

            // DoorStretch widens a door by doorLength: corners apart by 2·(0.5 + 2·doorLength) door units.
            Variables.doorLength = 0.5f;
            Engine.Step(1);
            DoorStretch stretch = side.GetComponentInChildren<DoorStretch>();
            // Trace: doorLength 0.5 gives 2·(0.5 + 2·0.5) = 3 door units, times the scale 15 = 45
            // world units between the corners.
            Assert.Equal(3 * 15, stretch.GetCornerRight.transform.position.x - stretch.GetCornerLeft.transform.position.x, 2);
            Assert.Equal(2.1f, side.GetComponent<BoxCollider>().size.x, 3);
        }

        [Fact]
        public void DoorsMetCountSuccessAndDoorsPassedCountMissed()
        {
            LoadGame();
            Assert.Equal("0", Scenes.GameScoreText.text);            // no attempts yet: 0 %, not NaN
            Assert.Equal("0 / 0", Scenes.GameScoreAirShipText.text);
            Scenes.GameStartButton.onClick.Invoke();

            // The plane stays centred: the centre door is a success, with the popup and the win sound.
            Assert.True(Engine.StepUntil(() => Variables.success == 1, 10));
            Assert.Equal(0, Variables.missed);
            Assert.Equal(1, Sound("WinSound").playCount);
            Animator popup = Object.FindObjectOfType<Animator>();
            Assert.NotNull(popup);
            Engine.Step(90);
            // Unity's == treats a destroyed object as null. A plain reference check here would
            // still see the dead object, so the test uses == rather than Assert.Null.
            Assert.True(popup == null);                                 // ScoreDisappear removed it

            // The side door goes past the plane: a miss at the Descorer, then removed at the Despawner.
            Door side = SideDoor();
            Assert.True(Engine.StepUntil(() => Variables.missed == 1, 10));
            // The door is still alive when the miss is counted. This shows the miss is scored
            // before the door is removed.
            Assert.True(side != null);
            Assert.True(Engine.StepUntil(() => side == null, 3));
            Engine.Step(1);
            Assert.Equal(1, Variables.success);
            // One success out of two attempts gives 50 %. The airship text reads "successes /
            // attempts".
            Assert.Equal("50", Scenes.GameScoreText.text);
            Assert.Equal("1 / 2", Scenes.GameScoreAirShipText.text);
            TextScoreAirShip export = Scenes.GameScoreAirShipText.GetComponent<TextScoreAirShip>();
            Assert.Equal(50f, export.GetScoreResult());
            Assert.Equal(1, export.GetValidatedResult());
            Assert.Equal(1, export.GetMissedResult());
        }

        [Fact]
        public void LeavingTheRopeCorridorBetweenTwoDoorsIsAMiss()
        {
            LoadGame();
            Scenes.GameStartButton.onClick.Invoke();
            Assert.True(Engine.StepUntil(() => SideDoor() != null, 4));
            Engine.Step(1);
            Door first = SideDoor();
            // A 38° roll is just under the 40° maxBackAngle. It steers the plane towards the side
            // door's lane, positive for LEFT.
            Roll(first.lane == Variables.Lane.LEFT ? 38 : -38);

            // Through the first door of the pair, inside the ropes...
            Assert.True(Engine.StepUntil(() => first.flagHasEntered, 10));
            int missed = Variables.missed;
            Assert.Equal(0, Sound("LostSound").playCount);
            // Staying inside the ropes for 30 more steps must not add a miss.
            Engine.Step(30);
            Assert.Equal(missed, Variables.missed);
            // ...then back to the centre before the second one: one miss for the rope and the lost sound.
            Roll(0);
            Assert.True(Engine.StepUntil(() => Sound("LostSound").playCount == 1, 2));
            Assert.Equal(missed + 1, Variables.missed);
        }

        [Fact]
        public void SteeringFollowsHeadRollBackTrackerAndFeet()
        {
            LoadGame();
            Roll(30);   // head tilted to the left
            // 1200 steps is twenty seconds, long enough for any easing of the plane to settle.
            Engine.Step(1200);
            Assert.Equal(30, Variables.angleTracker, 2);
            // Trace: 30° out of maxBackAngle 40 gives 30/40 × 60.75 ≈ 45.56. The plane's x is then
            // its negative, and its bank is 45·axe/limitHorizontal.
            Assert.Equal(30f / 40 * 60.75f, Variables.horizontalAxe, 1);
            Assert.Equal(-Variables.horizontalAxe, Scenes.GamePlane.transform.position.x, 3);
            Assert.Equal(45 * Variables.horizontalAxe / Variables.limitHorizontal, Scenes.GamePlane.transform.eulerAngles.z, 1);
            Transform indicator = Scenes.GameUI.transform.Find("Panel/AngleIndicator");
            Assert.Equal(30, indicator.Find("Needle").localEulerAngles.z, 1);
            // In Head mode the indicator labels run to ±90°. Both fill images show maxBackAngle
            // over 90: 40/90 ≈ 0.444.
            Assert.Equal("-90°", indicator.Find("StepNeg2").GetComponent<Text>().text);
            Assert.True(indicator.Find("Trait90").gameObject.activeSelf);
            Assert.Equal(40f / 90, indicator.Find("Amplitude").GetComponent<Image>().fillAmount, 4);
            Assert.Equal(40f / 90, indicator.Find("MaxAmplitude").GetComponent<Image>().fillAmount, 4);
            Roll(3);   // within the 4° dead zone: the plane comes back to the centre
            Engine.Step(1200);
            Assert.Equal(0, Variables.horizontalAxe, 1);

            // Back: the tracker against its calibration; bending forward past the limit shows "stand straight".
            Variables.mode = Variables.Mode.Back;
            Transform tracker = Scenes.GameBackTracker.transform;
            tracker.rotation = Quaternion.Euler(0, 0, 20);
            // Calibrating with the tracker at z 20° makes that pose zero. Turning to −10° then
            // reads 30, the difference from the calibrated pose.
            Scenes.GameCalibrateButton.onClick.Invoke();
            Engine.Step(2);
            Assert.Equal(0, Variables.angleTracker, 2);
            tracker.rotation = Quaternion.Euler(0, 0, -10);
            Engine.Step(2);
            Assert.Equal(30, Variables.angleTracker, 2);
            GameObject standStraight = Scenes.GameUI.transform.Find("StandStraight").gameObject;
            Assert.False(standStraight.activeSelf);
            // Pitching the tracker by −40° while keeping the calibrated roll counts as bending
            // forward past the limit.
            tracker.rotation = Quaternion.Euler(-40, 0, 20);
            Engine.Step(2);
            Assert.True(standStraight.activeSelf);

            // Feet: no load on the plates is no lean; the indicator reads ±8°.
            Engine.Reset();
            LoadGame(Variables.Mode.Feet);
            Engine.Step(5);
            Assert.Equal(Vector3.zero, Variables.eulerRealTracker);
            Assert.Equal(0, Variables.angleTracker);
            indicator = Scenes.GameUI.transform.Find("Panel/AngleIndicator");
            // Feet mode labels the indicator ±8°, unlike the ±90° of Head.
            Assert.Equal("8°", indicator.Find("StepPos2").GetComponent<Text>().text);
            Assert.True(indicator.Find("Trait8").gameObject.activeSelf);
            Assert.True(Scenes.GameUI.transform.Find("StaticsCanvas").gameObject.activeSelf);
        }

        [Fact]
        public void PanelFollowsVariablesAndItsControlsWriteThem()
        {
            // The setup sets missed to 7, but it reads 0 after loading. Loading therefore clears
            // the score, while holdingTime 5 still reaches the panel block.
            LoadGame(Variables.Mode.Head, () => { Variables.holdingTime = 5; Variables.missed = 7; });
            Assert.Equal(0, Variables.missed);
            Assert.Equal(5, Scenes.GameUI.transform.Find("Panel/HoldingTime").GetComponent<SliderBlock>().GetValue());
            Assert.Equal(0.45f, Scenes.GameSpeedBlock.GetValue());

            // Setters: a slider moved by the user writes its variable.
            Scenes.GameUI.transform.Find("Panel/RestTime/Slider").GetComponent<Slider>().value = 4;
            Assert.Equal(4, Variables.restTime);
            Scenes.GameUI.transform.Find("Panel/Amplitude/Slider").GetComponent<Slider>().value = 60;
            Assert.Equal(60, Variables.maxBackAngle);
            Assert.Equal(20, Scenes.GameUI.transform.Find("Panel/LastDoor").GetComponent<SliderBlock>().GetMaxValue());

            // Environment toggle swaps the decor.
            Scenes.GameEnvironmentToggle.isOn = false;
            Engine.Step(1);
            Assert.False(Variables.hasDecor);
            Assert.False(Scenes.GameDecor.activeSelf);
            Assert.True(Scenes.GameNoDecor.activeSelf);
            Scenes.GameEnvironmentToggle.isOn = true;
            Engine.Step(1);
            Assert.True(Scenes.GameDecor.activeSelf);
            Assert.False(Scenes.GameNoDecor.activeSelf);

            // "PlayPause" clicks Start, then Pause; the session time counts only while playing.
            Input.TapButton("PlayPause");
            Engine.Step(1);
            Assert.False(Variables.gameIsPaused);
            Engine.Step(120);
            Input.TapButton("PlayPause");
            Engine.Step(1);
            Assert.True(Variables.gameIsPaused);
            Engine.Step(120);
            Assert.Equal("2", Scenes.GameTimeText.text);

            // Up three times: 0.48, shown on the speed block.
            for (int i = 0; i < 3; i++) { Input.Tap(KeyCode.UpArrow); Engine.Step(2); }
            Assert.Equal(0.48f, Variables.speedDoors, 4);
            Assert.StartsWith("0.48", Scenes.GameSpeedBlock.Text_AttachedText.text);
        }

        [Fact]
        public void ArrowsKeepTheDoorSpeedWithinItsBounds()
        {
            LoadGame();
            // Trace: one step at once plus about one a second for twenty seconds would pass 0.45 +
            // 0.21 = 0.66. The speed stops at 0.6, and a further tap leaves it there.
            Input.Press(KeyCode.UpArrow);               // held: one step now, then one a second
            Engine.Step(60 * 20);
            Input.Release(KeyCode.UpArrow);
            Engine.Step(1);
            Assert.Equal(0.6f, Variables.speedDoors, 4);
            Input.Tap(KeyCode.UpArrow);
            Engine.Step(1);
            Assert.Equal(0.6f, Variables.speedDoors, 4);
            // Forty down taps would subtract 0.40 and reach 0.2. The speed stops at the floor of
            // 0.3.
            for (int i = 0; i < 40; i++) { Input.Tap(KeyCode.DownArrow); Engine.Step(2); }
            Assert.Equal(0.3f, Variables.speedDoors, 4);
        }

        [Fact]
        public void TimedSessionEndsByItselfAfterItsDurationOfPlay()
        {
            // The timer is three seconds. 120 paused steps don't count, and 170 playing steps
            // (under 180) still leave the game running. The menu must then load within 0.2 more.
            LoadGame(Variables.Mode.Head, () => { Variables.isTimer = true; Variables.timer = 3; });
            Engine.Step(120);                           // paused time does not count
            Assert.Equal(Scenes.GameIndex, SceneManager.GetActiveScene().buildIndex);
            Scenes.GameStartButton.onClick.Invoke();
            Engine.Step(170);
            Assert.Equal(Scenes.GameIndex, SceneManager.GetActiveScene().buildIndex);
            Assert.True(Engine.StepUntil(() => SceneManager.GetActiveScene().buildIndex == Scenes.MenuIndex, 0.2f));
        }

        [Fact]
        public void QuitGoesToTheMenuWithoutGpLockAndQuitsTheApplicationWithIt()
        {
            LoadGame();
            Input.Tap(KeyCode.Escape);
            Engine.Step(1);
            Assert.Equal(Scenes.MenuIndex, SceneManager.GetActiveScene().buildIndex);
            Assert.True(Engine.Running);

            Engine.Reset();
            // With gp.lock in the working directory, quitting ends the application instead of
            // going to the menu. The engine stops, the scene stays GameIndex and
            // BeforeApplicationQuit fires once. Existing listeners are removed first so that only
            // the counter is counted.
            File.WriteAllText("gp.lock", "");
            LoadGame();
            int fired = 0;
            Scenes.GameQuit.BeforeApplicationQuit.RemoveAllListeners();
            Scenes.GameQuit.BeforeApplicationQuit.AddListener(() => fired++);
            Scenes.GameQuit.Quit();
            Engine.Step(1);
            Assert.False(Engine.Running);
            Assert.Equal(1, fired);
            Assert.Equal(Scenes.GameIndex, SceneManager.GetActiveScene().buildIndex);
        }
    }
}
