using UnityEngine;

public class EnvironmentSpeed : MonoBehaviour
{
    [Space(10)]
    public InfiniteTerrainSpawner terrainSpawner;  //Reference to ground chuck spawner
    public InfiniteTerrainSpawner decorationSpawner;  //Reference to decoration chuck spawner
    public Material waterMaterial; //Reference to ocean material
    public float waterSpeedCoefficient = 1f;  // multiplied with player speed to determine the water speed
    public Vector4 baseWaterSpeed = new Vector4(0f, 10f, 0f, 10f);  //Basic speed of the two layers of the ocean shader

    private float offset = 0;   //current offset of water
    void Update() 
    {
        if (Variables.gameIsPaused) //Pause
        {
            //Sets the water wave speed to 0 
            waterMaterial.SetVector("WaveSpeed", Vector3.zero);
            return;
        }
        terrainSpawner.movementSpeed = Variables.speedDoors * Variables.scaleEnvi * Variables.scaleEnvi; //Get player speed from admin panel
        decorationSpawner.movementSpeed = Variables.speedDoors * Variables.scaleEnvi * Variables.scaleEnvi; //Get Decoration speed from admin panel
        offset += Variables.speedDoors * Time.deltaTime * waterSpeedCoefficient * Variables.scaleEnvi; //Calculate offset of ocean material
        waterMaterial.SetVector("WaveSpeed", baseWaterSpeed); //Update wave speed
        waterMaterial.SetVector("_Offset", new Vector4(0f, -offset, -offset / 2f, 0f)); //Update shader offset
    }
}
