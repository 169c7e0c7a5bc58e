// Scene 1's door game: the player rig ("CameraRig" with its head "Camera") and the airship
// ("Plane"), which the scenery part finds by name; the door spawner and the prefabs it
// instantiates (doors, ropes, score popup) kept out of play under an inactive holder; the
// steering (HeadManager turns the head roll, back tracker or plates' lean into horizontalAxe,
// PlaneManager moves the plane); the Descorer and Despawner zones behind the plane; the in-game
// panel (UIManager with its slider blocks, toggles, Start/Pause/Quit/Calibrate buttons, score
// texts and angle indicator; its environment toggle swaps the "Decor" and "NoDecor" groups) and
// the QuitManager. The back tracker follows the first used tracker (OverrideByTracker). The world
// is scaled by Variables.scaleEnvi as the spawner's scale: doors come from 600 units ahead at
// speedDoors·scaleEnvi² units a second, as the terrain moves.
using LorreNix.Parameters;
using LorreNix.TrackerManager;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Valve.VR;

namespace Example
{
    public static partial class Scenes
    {
        public static GameObject GameRig, GameHead, GamePlane, GameBackTracker, GameSpawner, GameDecor, GameNoDecor;
        public static DoorManager GameDoorManager;
        public static HeadManager GameHeadManager;
        public static UIManager GameUI;
        public static QuitManager GameQuit;
        public static Button GameStartButton, GamePauseButton, GameQuitButton, GameCalibrateButton;
        public static Text GameScoreText, GameScoreAirShipText, GameTimeText;
        public static SliderBlock GameSpeedBlock;
        public static Toggle GameEnvironmentToggle;

        static partial void GameObjects()
        {
            // The player's rig and head (HMD), and the airship the player steers.
            GameRig = Obj("CameraRig");
            GameRig.transform.position = new Vector3(0, 0, -30);
            GameHead = Obj("Camera", GameRig.transform);
            GameHead.tag = "MainCamera";
            GameHead.AddComponent<Camera>();
            GameHead.AddComponent<SteamVR_Behaviour_Pose>().inputSource = SteamVR_Input_Sources.Head;
            GameHead.transform.localPosition = new Vector3(0, 1.7f, 0);
            // The motion platform follows the head here too (the manager is kept from the menu).
            var motionController = GameHead.AddComponent<LorreNix.PlatformPackage.MotionVR.MotionVR_Controller>();
            motionController.targetTransform = GameHead.transform;
            motionController.basePosition = GameHead.transform.position;
            GameBackTracker = Obj("Tracker (back)", GameRig.transform);
            GameBackTracker.AddComponent<SteamVR_Behaviour_Pose>().inputSource = SteamVR_Input_Sources.Waist;
            GameBackTracker.AddComponent<OverrideByTracker>().trackerIndex = 0;

            GamePlane = Obj("Plane");
            GamePlane.tag = "Plane";
            GamePlane.AddComponent<BoxCollider>().size = new Vector3(12, 6, 20);
            Obj("Body", GamePlane.transform).AddComponent<MeshRenderer>();

            // Prefabs: active objects under an inactive holder, so they never play themselves.
            Transform prefabs = Obj("Prefabs", null, false).transform;
            GameObject door = GameDoorPrefab("Door", prefabs, false);
            GameObject invisibleDoor = GameDoorPrefab("DoorInvisible", prefabs, true);
            GameObject ropeMesh = Obj("RopeMesh", prefabs);
            Obj("Mesh", ropeMesh.transform).AddComponent<MeshRenderer>();
            GameObject rope = Obj("Rope", prefabs);
            SetField(rope.AddComponent<LineRendererCorde>(), "_rope", ropeMesh);
            GameObject popup = Obj("ScorePopup", prefabs);
            Animator animator = popup.AddComponent<Animator>();
            animator.defaultState = "Appear";
            animator.transitions["Appear"] = new System.Collections.Generic.KeyValuePair<string, float>("Disappear", 1f);
            animator.stateBehaviours["Disappear"] = new System.Collections.Generic.List<StateMachineBehaviour> { ScriptableObject.CreateInstance<ScoreDisappear>() };
            Label("Text", popup.transform, "+1").gameObject.AddComponent<TextScoreBehaviour>();

            // The door spawner (the environment's scale), the rope maker and the door manager.
            GameSpawner = Obj("DoorSpawner");
            GameSpawner.tag = "DoorSpawner";
            GameSpawner.transform.position = new Vector3(0, 0, 600);
            GameSpawner.transform.localScale = Vector3.one * Variables.scaleEnvi;
            DoorSpawner spawner = GameSpawner.AddComponent<DoorSpawner>();
            SetField(spawner, "_objectScore", popup);
            SetField(spawner, "_player", GameHead);
            SetField(spawner, "_winSound", Add<AudioSource>("WinSound", GameSpawner.transform));
            SetField(spawner, "_lostSound", Add<AudioSource>("LostSound", GameSpawner.transform));
            LineRendererManager lines = Add<LineRendererManager>("LineRendererManager");
            SetField(lines, "_LineRendererObj", rope);
            GameDoorManager = Add<DoorManager>("DoorManager");
            SetField(GameDoorManager, "_doorModel", door);
            SetField(GameDoorManager, "_doorModelInvisible", invisibleDoor);
            SetField(GameDoorManager, "_spawner", GameSpawner);
            SetField(GameDoorManager, "_lineManager", lines.gameObject);

            // Zones behind the plane: a door reaching the Descorer unscored is a miss; the Despawner removes it.
            GameZone("Descorer", -60);
            GameZone("Despawner", -200);

            // Decor and its replacement, swapped by the panel's environment toggle.
            GameDecor = Obj("Decor");
            GameNoDecor = Obj("NoDecor", null, false);

            // Steering.
            GameObject canvas = Obj("GameUI");
            canvas.AddComponent<Canvas>();
            GameObject standStraight = Obj("StandStraight", canvas.transform, false);
            Label("Text", standStraight.transform, "Stand straight");
            GameHeadManager = Add<HeadManager>("HeadManager");
            SetField(GameHeadManager, "_head", GameHead);
            SetField(GameHeadManager, "_tracker", GameBackTracker);
            SetField(GameHeadManager, "_standStraight", standStraight);
            SetField(GameHeadManager, "_attractionCurve", new AnimationCurve(new Keyframe(0, 0.5f), new Keyframe(0.5f, 0), new Keyframe(1, 0)));
            SetField(Add<PlaneManager>("PlaneManager"), "_plane", GamePlane);

            GameQuit = Add<QuitManager>("QuitManager");
            GameQuit.menuSceneIndex = MenuIndex;

            // The in-game panel: the UIManager first, so its Start fills the blocks before theirs runs.
            GameUI = canvas.AddComponent<UIManager>();
            UIManager ui = GameUI;
            Transform panel = Obj("Panel", canvas.transform).transform;
            GameStartButton = Button("ButtonStart", panel, "Start");
            GamePauseButton = Button("ButtonPause", panel, "Pause");
            GamePauseButton.gameObject.SetActive(false);
            GameStartButton.onClick.AddListener(GameDoorManager.StartGame);
            GameStartButton.onClick.AddListener(() => GameStartButton.gameObject.SetActive(false));
            GameStartButton.onClick.AddListener(() => GamePauseButton.gameObject.SetActive(true));
            GamePauseButton.onClick.AddListener(GameDoorManager.PauseGame);
            GamePauseButton.onClick.AddListener(() => GamePauseButton.gameObject.SetActive(false));
            GamePauseButton.onClick.AddListener(() => GameStartButton.gameObject.SetActive(true));
            GameQuitButton = Button("QuitButton", panel, "Quit", GameQuit.Quit);
            GameCalibrateButton = Button("ButtonCalibrate", panel, "Calibrate", GameHeadManager.CalibrationTracker);

            SliderBlock duration = GameBlock("Duration", panel, 0, 3600, 300, "F0", ui.SetDuration);
            SetField(ui, "_sessionDurationObject", duration.gameObject);
            SetField(ui, "_gDuration", duration);
            SetField(ui, "_gAmplitude", GameBlock("Amplitude", panel, 10, 90, 25, "F0", ui.SetAmplitude));
            SetField(ui, "_gSpeed", GameSpeedBlock = GameBlock("Speed", panel, 0.3f, 0.6f, 0.45f, "F2", ui.SetSpeed));
            SetField(ui, "_gLateralSpeed", GameBlock("LateralSpeed", panel, 0, 1, 0.5f, "F2", ui.SetLateralSpeed));
            SetField(ui, "_gDoorSize", GameBlock("DoorSize", panel, 0, 1, 0, "F2", ui.SetDoorSize));
            SetField(ui, "_gDoorLength", GameBlock("DoorLength", panel, 0, 1, 1, "F2", ui.SetDoorLength));
            SetField(ui, "_gHoldingTime", GameBlock("HoldingTime", panel, 0, 10, 3, "F1", ui.SetHoldingTime));
            SetField(ui, "_gRestTime", GameBlock("RestTime", panel, 0, 10, 1, "F1", ui.SetRestTime));
            SetField(ui, "_gHeightOffset", GameBlock("HeightOffset", panel, -50, 50, 0, "F0", ui.SetHeightOffset));
            SetField(ui, "_gLastDoor", GameBlock("LastDoor", panel, -20, 20, 0, "F1", ui.SetLastDoor));

            DropdownBlock mode = Add<DropdownBlock>("Mode", panel);
            mode.Dropdown_AttachedDropdown = Add<Dropdown>("Dropdown", mode.transform);
            mode.Dropdown_AttachedDropdown.AddOptions(new System.Collections.Generic.List<string> { "Head", "Back", "Feet" });
            mode.Dropdown_AttachedDropdown.interactable = false;
            SetField(ui, "_gMode", mode);

            SetField(ui, "_timer", GameToggle("Timer", panel, ui.SetTimerOption));
            SetField(ui, "_environnementToggle", GameEnvironmentToggle = GameToggle("Environment", panel, ui.SetToggleEnvironnement));
            SetField(ui, "_smoothToggle", GameToggle("Smooth", panel, ui.SetSmooth));
            SetField(ui, "_environnements", new[] { GameDecor });
            SetField(ui, "_objectsNotInTheSeine", new[] { GameNoDecor });
            SetField(ui, "_staticsCanvas", Obj("StaticsCanvas", canvas.transform, false));
            SetField(ui, "_buttonStart", GameStartButton);
            SetField(ui, "_buttonPause", GamePauseButton);
            SetField(ui, "quitManager", GameQuit);
            SetField(ui, "_timeElapsed", GameTimeText = Label("TimeElapsed", panel, "0"));

            GameScoreText = Label("ScoreText", panel, "0");
            GameScoreText.gameObject.AddComponent<ScoreText>();
            GameScoreAirShipText = Label("TextScoreAirShip", panel, "0 / 0");
            GameScoreAirShipText.gameObject.AddComponent<TextScoreAirShip>();

            // Angle indicator: the needle, the amplitude reached and the doors' amplitude.
            AngleIndicator indicator = Add<AngleIndicator>("AngleIndicator", panel);
            Transform it = indicator.transform;
            SetField(indicator, "_image", Add<Image>("Needle", it));
            SetField(indicator, "_trait90", Obj("Trait90", it));
            SetField(indicator, "_trait8", Obj("Trait8", it));
            SetField(indicator, "_text_StepNeg2", Label("StepNeg2", it));
            SetField(indicator, "_text_StepNeg1", Label("StepNeg1", it));
            SetField(indicator, "_text_StepNeutral", Label("StepNeutral", it));
            SetField(indicator, "_text_StepPos1", Label("StepPos1", it));
            SetField(indicator, "_text_StepPos2", Label("StepPos2", it));
            Add<Image>("Amplitude", it).gameObject.AddComponent<Rotation2>();
            Add<Image>("MaxAmplitude", it).gameObject.AddComponent<MaxAmplitudeArea>();
        }

        /// <summary>A door: the Door with its trigger box at the root, the model turned a quarter
        /// so that its z runs across the lane (poles, corners and platform that DoorStretch widens).</summary>
        static GameObject GameDoorPrefab(string name, Transform parent, bool invisible)
        {
            GameObject door = Obj(name, parent);
            SetField(door.AddComponent<Door>(), "_isInvisible", invisible);
            BoxCollider box = door.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(1, 1, 0.1f);
            GameObject model = Obj("Model", door.transform);
            model.transform.localRotation = Quaternion.Euler(0, -90, 0);
            DoorStretch stretch = model.AddComponent<DoorStretch>();
            GameObject platform = Obj("Platform", model.transform);
            platform.transform.localScale = new Vector3(0.1f, 0.55f, 0.1f);
            platform.transform.localRotation = Quaternion.Euler(90, 0, 0);
            SetField(stretch, "_platform", platform);
            SetField(stretch, "_poleOne", GameDoorPart("PoleLeft", model.transform, new Vector3(0, 0.5f, 0.5f), !invisible));
            SetField(stretch, "_poleTwo", GameDoorPart("PoleRight", model.transform, new Vector3(0, 0.5f, -0.5f), !invisible));
            SetField(stretch, "_cornerLeft", GameDoorPart("CornerLeft", model.transform, new Vector3(0, 0, 0.5f), false));
            SetField(stretch, "_cornerRight", GameDoorPart("CornerRight", model.transform, new Vector3(0, 0, -0.5f), false));
            SetField(stretch, "_collider", box);
            return door;
        }

        static GameObject GameDoorPart(string name, Transform parent, Vector3 position, bool shown)
        {
            GameObject part = Obj(name, parent);
            part.transform.localPosition = position;
            if (shown) part.AddComponent<MeshRenderer>();
            return part;
        }

        static void GameZone(string tag, float z)
        {
            GameObject zone = Obj(tag);
            zone.tag = tag;
            zone.transform.position = new Vector3(0, 0, z);
            BoxCollider box = zone.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(400, 200, 10);
        }

        /// <summary>A slider block of the panel: its slider calls SetSliderValue, its OnValueChanged the panel's setter.</summary>
        static SliderBlock GameBlock(string name, Transform parent, float min, float max, float value, string format, UnityAction<float> setter)
        {
            SliderBlock block = Add<SliderBlock>(name, parent);
            Label("Title", block.transform, name);
            block.Slider_AttachedSlider = Add<Slider>("Slider", block.transform);
            block.Text_AttachedText = Label("Value", block.transform);
            block.sliderParameter.minValue = min;
            block.sliderParameter.maxValue = max;
            block.sliderParameter.value = value;
            block.format = format;
            block.Slider_AttachedSlider.minValue = min;
            block.Slider_AttachedSlider.maxValue = max;
            block.Slider_AttachedSlider.value = value;
            block.Slider_AttachedSlider.onValueChanged.AddListener(block.SetSliderValue);
            block.OnValueChanged.AddListener(setter);
            return block;
        }

        static Toggle GameToggle(string name, Transform parent, UnityAction<bool> setter)
        {
            Toggle toggle = Add<Toggle>(name, parent);
            Label("Label", toggle.transform, name);
            toggle.onValueChanged.AddListener(setter);
            return toggle;
        }
    }
}
