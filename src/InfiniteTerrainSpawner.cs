using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InfiniteTerrainSpawner : MonoBehaviour
{
    public static InfiniteTerrainSpawner instance;

    [System.Serializable]
    public class ChunkTemplate
    {
        public GameObject prefab;  //Chunk prefab
        public int heightTransformation;    //Y-axis transform
        public int spawnCoefficient = 1;    //Frequency to spawn prefab in random
    }
    [System.Serializable]
    public class SceneTemplate
    {
        public GameObject prefab;
        public int spawnCoefficient = 1;
    }

    public float chunkLength = 20f; // Chunk size
    public int maxChunkDistanceForward = 7; //Number of maximum chunk to spawn in front
    public int maxChunkDistanceBackward = 4;    //Number of maximum chunk to spawn behind
    public ChunkTemplate[] chunkTemplates;  //List of ChunkTemplate from the admin panel

    public Transform chunksContainer;
    List<GameObject> _createdChunks = new List<GameObject>();   //List of all the created (and not deleted yet) chunk
    private int _createdChunksCount = 0;    //Naming purpose

    public float movementSpeed = 1;    // move distance per second
    public bool isMoving;

    private int _currentHeight = 0;    // current Y-position
    private float _elapsedDistance = 0; //current distance travelled
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    private void Start()
    {
        UnityEngine.Random.InitState(System.DateTime.Now.Millisecond);  //Initialize to a different seed
        while(GetNextChunkPosition() < chunkLength)
        {
            InstatiateChunk(GetNextChunkPosition());
        }
        while(GetNextChunkPosition() < maxChunkDistanceForward * chunkLength)
        {
            InstatiateChunk(GetNextChunkPosition());
        }
    }

    private void Update()
    {
        if (Variables.gameIsPaused) return;
        for (int i = _createdChunks.Count - 1; i >= 0; i--)
        {
            ChunkUpdate(_createdChunks[i]);
        }
        if(GetNextChunkPosition() < maxChunkDistanceForward * chunkLength) //If below the distance in front instantiate another chunk
        {
            InstatiateChunk(GetNextChunkPosition());
        }
        if(isMoving && movementSpeed > 0)   //Calculate the distance if moving
        {
            _elapsedDistance += movementSpeed * Time.deltaTime;
        }
    }

    private void InstatiateChunk(float position)
    {
        ChunkTemplate template = GetChunkTemplate();
        var chunk = Instantiate(template.prefab, chunksContainer);  //Instantiate Chunk complete prefab
        chunk.name = "CreatedChunk_" + _createdChunksCount++;   //Naming purpose
        chunk.transform.localPosition = new Vector3(0, _currentHeight, position); //Update postion to the next on
        _currentHeight += template.heightTransformation;
        StartCoroutine(_PlaceChunkScenes(chunk));
        _createdChunks.Add(chunk);  //Add to list
    }

    private IEnumerator _PlaceChunkScenes(GameObject chunk)
    {
        yield return new WaitForEndOfFrame();
        if (chunk == null) yield break;
        Transform container = new GameObject("Container").transform;    //Container for the chunk's scenes
        container.SetParent(chunk.transform);
        container.localPosition = Vector3.zero;
        container.localScale = Vector3.one;
        yield return new WaitForEndOfFrame();
        if (chunk == null) yield break;
    }

    private void ChunkUpdate(GameObject chunkGameObject)
    {
        if(isMoving && movementSpeed > 0)
        {
            chunkGameObject.transform.Translate(0, 0, -movementSpeed * Time.deltaTime); //Translate the chunks with the movement speed
        }
        float chunkDeletionPositionThreshold = - maxChunkDistanceBackward * chunkLength; //Translate back
        if (chunkGameObject.transform.localPosition.z <= chunkDeletionPositionThreshold)    //If back chunks are too far away
        {
            _createdChunks.Remove(chunkGameObject); //Destroy them and remove them from the list
            Destroy(chunkGameObject);
        }
    }

    private ChunkTemplate GetChunkTemplate()    //Get a random chunk template
    {
        if (chunkTemplates == null || chunkTemplates.Length == 0) return null;
        int maxRange = 0;
        foreach (var template in chunkTemplates)
        {
            maxRange += template.spawnCoefficient;
        }
        int randomNumber = UnityEngine.Random.Range(0, maxRange);   //Choose random
        maxRange = 0;
        foreach (var template in chunkTemplates)
        {
            maxRange += template.spawnCoefficient;
            if (randomNumber < maxRange) //If under the range, then choose
            {
                return template;
            }
        }
        return chunkTemplates[chunkTemplates.Length - 1];
    }
    private SceneTemplate GetSceneTemplate(SceneTemplate[] sceneTemplates)  //Idem (but useless, only one scene per chunk)
    {
        if (sceneTemplates == null || sceneTemplates.Length == 0) return null;
        int maxRange = 0;
        foreach (var template in sceneTemplates)
        {
            maxRange += template.spawnCoefficient;
        }
        int randomNumber = UnityEngine.Random.Range(0, maxRange);
        maxRange = 0;
        foreach (var template in sceneTemplates)
        {
            maxRange += template.spawnCoefficient;
            if (randomNumber < maxRange)
            {
                return template;
            }
        }
        return sceneTemplates[sceneTemplates.Length - 1];
    }

    private float GetNextChunkPosition()    //Get the position of the next chunk
    {
        if (_createdChunks.Count == 0) return -3f * chunkLength;
        return _createdChunks[_createdChunks.Count - 1].transform.localPosition.z + chunkLength;
    }

    public float GetElapsedDistance() //Return the distance travelled
    {
        return _elapsedDistance;
    }
}
