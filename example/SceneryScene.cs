// Scene 1's scenery and view: the moving world (terrain and decoration spawners with their chunk
// templates, the ocean, the backdrop without parallax, the plane's propeller and engine sound),
// the time of day (the sky, its parameters file and the lights, sounds, particles and renderers
// that follow it), and the view (recentering, camera height over the chosen view, the LIV capture
// offset). The door game's part (GameScene.cs) builds the camera rig "CameraRig" with its head
// "Camera" and the "Plane" first; this part adds its components to them.
using LorreNix.Recenter;
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        public static EnvironmentSpeed SceneryEnvironment;
        public static InfiniteTerrainSpawner SceneryTerrain, SceneryDecoration;
        public static Material SceneryOcean;
        public static TOD_Sky ScenerySky;
        public static TOD_LoadSkyFromFile ScenerySkyLoader;
        public static ResetView SceneryResetView;
        public static SteamVR_Recenter ScenerySteamVR;
        public static RecenterManager SceneryRecenterManager;
        public static CameraHeight SceneryCameraHeight;
        public static LIVOffset SceneryLIV;

        /// <summary>The sky parameters file the scene's loader holds (TOD_Sky's text format).</summary>
        public const string ScenerySkyParameters = "# Time of Day parameters\nCycle.Hour=12\nSunriseTime=6\nSunsetTime=18\n";

        static partial void SceneryObjects()
        {
            // The door game's rig and plane; its own when built without them.
            GameObject rig = GameObject.Find("CameraRig") ?? Obj("CameraRig");
            Transform head = rig.transform.Find("Camera") ?? Obj("Camera", rig.transform).transform;
            if (head.GetComponent<Camera>() == null) { head.gameObject.AddComponent<Camera>(); head.tag = "MainCamera"; }
            GameObject plane = GameObject.Find("Plane") ?? Obj("Plane");
            Transform prefabs = Obj("Scenery Prefabs", null, false).transform; // the prefabs, kept out of play

            // Moving world: the chunks live in containers scaled like the environment (scaleEnvi).
            Transform environment = Obj("Environment").transform;
            SceneryTerrain = ScenerySpawner("Terrain", environment, prefabs, ("Chunk_Sea", 0, 3), ("Chunk_Island", 0, 1));
            Transform decor = GameObject.Find("Decor")?.transform ?? environment;   // shown with the panel's environment toggle
            SceneryDecoration = ScenerySpawner("Decoration", decor, prefabs, ("Decor_Clouds", 0, 2), ("Decor_Rocks", 0, 1), ("Decor_Lighthouse", 0, 1));
            MeshRenderer ocean = Add<MeshRenderer>("Ocean", environment);
            ocean.sharedMaterial = SceneryOcean = new Material { name = "Ocean" };
            SceneryEnvironment = environment.gameObject.AddComponent<EnvironmentSpeed>();
            SceneryEnvironment.terrainSpawner = SceneryTerrain;
            SceneryEnvironment.decorationSpawner = SceneryDecoration;
            SceneryEnvironment.waterMaterial = SceneryOcean;
            GameObject horizon = Obj("Horizon", environment);
            horizon.transform.position = new Vector3(0f, 0f, 900f);
            SetField(horizon.AddComponent<NoParallax>(), "_viewCamera", head.gameObject);
            Transform propeller = plane.transform.Find("Propeller") ?? Obj("Propeller", plane.transform).transform;
            propeller.gameObject.AddComponent<PropellerAnim>();
            AudioSource engine = Add<AudioSource>("EngineSound", plane.transform);
            engine.loop = true;
            PlaneSound planeSound = engine.gameObject.AddComponent<PlaneSound>();
            SetField(planeSound, "_sound", engine);
            SetField(planeSound, "_minPitch", 0.8f);
            SetField(planeSound, "_maxPitch", 1.2f);

            // Time of day: the sky first, so that it is the instance the others read.
            GameObject sky = Obj("Sky");
            ScenerySky = sky.AddComponent<TOD_Sky>();
            ScenerySkyLoader = sky.AddComponent<TOD_LoadSkyFromFile>();
            ScenerySkyLoader.textAsset = new TextAsset(ScenerySkyParameters) { name = "SkyParameters" };
            Add<TOD_LightAtDay>("Sun", sky.transform).GetComponent<Light>().intensity = 1.2f;
            Add<TOD_LightAtNight>("Moon", sky.transform).GetComponent<Light>().intensity = 0.3f;
            Add<TOD_LightAtTime>("Ambient Light", sky.transform);
            Add<TOD_AudioAtDay>("Seagulls", sky.transform).GetComponent<AudioSource>().volume = 0.8f;
            Add<TOD_AudioAtNight>("Crickets", sky.transform).GetComponent<AudioSource>().volume = 0.5f;
            Add<TOD_AudioAtTime>("Wind", sky.transform);
            Add<TOD_ParticleAtDay>("Birds", sky.transform).GetComponent<ParticleSystem>().emissionRate = 5f;
            Add<TOD_ParticleAtNight>("Fireflies", sky.transform).GetComponent<ParticleSystem>().emissionRate = 20f;
            Add<TOD_ParticleAtTime>("Haze", sky.transform);
            Add<MeshRenderer>("Sun Disc", sky.transform).gameObject.AddComponent<TOD_RenderAtDay>();
            Add<MeshRenderer>("Stars", sky.transform).gameObject.AddComponent<TOD_RenderAtNight>();
            TOD_Billboard moonDisc = Add<TOD_Billboard>("Moon Disc", sky.transform);
            moonDisc.Altitude = 30f; moonDisc.Azimuth = 180f; moonDisc.Distance = 900f; moonDisc.Size = 40f;

            // View: ResetView and CameraHeight drive the game's rig; SteamVR_Recenter and
            // RecenterManager are the other recenterers the scene holds, off (C would run all three).
            if (Object.FindObjectOfType<Settings>() == null) Obj("Settings").AddComponent<Settings>();
            Transform views = Obj("Views").transform;
            Vector3 seat = plane.transform.position;
            Obj("View_Behind", views).transform.position = seat + new Vector3(0f, 1.7f, -30f);
            Obj("View_Above", views).transform.position = seat + new Vector3(0f, 10f, -40f);
            SceneryCameraHeight = rig.AddComponent<CameraHeight>();
            SetField(SceneryCameraHeight, "_cameraVR", head.gameObject);
            SetField(SceneryCameraHeight, "_views", new[] { views.GetChild(0).gameObject, views.GetChild(1).gameObject });
            SceneryResetView = rig.AddComponent<ResetView>();
            SetField(SceneryResetView, "steamCamera", head);
            SetField(SceneryResetView, "cameraRig", rig.transform);
            ScenerySteamVR = rig.AddComponent<SteamVR_Recenter>();
            ScenerySteamVR.mainCamera = head.GetComponent<Camera>();
            ScenerySteamVR.CameraRig = rig.transform;
            ScenerySteamVR.enabled = false;
            SceneryRecenterManager = head.gameObject.AddComponent<RecenterManager>();
            SetField(SceneryRecenterManager, "_cameraRig", rig.transform);
            SceneryRecenterManager.enabled = false;
            SceneryLIV = Add<LIVOffset>("LIV", rig.transform);
            SceneryLIV.offset = new Vector3(0f, 1f, -1f);
            Add<Camera>("LIV Camera", SceneryLIV.transform);
        }

        /// <summary>A spawner under the environment with its scaled chunk container and its
        /// templates (name, height change, spawn weight) among the prefabs.</summary>
        static InfiniteTerrainSpawner ScenerySpawner(string name, Transform parent, Transform prefabs, params (string name, int height, int weight)[] chunks)
        {
            var spawner = Add<InfiniteTerrainSpawner>(name, parent);
            spawner.isMoving = true;
            spawner.chunksContainer = Obj(name + " Chunks", parent).transform;
            spawner.chunksContainer.localScale = Vector3.one * Variables.scaleEnvi;
            spawner.chunkTemplates = new InfiniteTerrainSpawner.ChunkTemplate[chunks.Length];
            for (int i = 0; i < chunks.Length; i++)
            {
                GameObject prefab = Obj(chunks[i].name, prefabs);
                prefab.AddComponent<MeshRenderer>();
                spawner.chunkTemplates[i] = new InfiniteTerrainSpawner.ChunkTemplate { prefab = prefab, heightTransformation = chunks[i].height, spawnCoefficient = chunks[i].weight };
            }
            return spawner;
        }
    }
}
