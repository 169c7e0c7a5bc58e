/*
 * Platform geometry derived once from the sensor model: one half's centre spacing, the full width
 * including the gap, and unit-square corners used to weight sensor readings.
 */
using UnityEngine;
using LorreNix.PlatformPackage.StaticVR;

public static class PlatformDimensions
{
	public static Vector2 singleSensorsCenters = StaticVR_ModelInfo.Size / 10;
	/// <summary>
	/// Static initializers run in textual order, so this field must stay below
	/// singleSensorsCenters.
	/// </summary>
	public static Vector2 sensorArea = new Vector2(singleSensorsCenters.x + StaticVR_ModelInfo.GapBetweenCenters.x / 10, singleSensorsCenters.y);

	public static float height = 3.2f;

	public static Vector2 coord_frontLeft = new Vector2(0, 1);
	public static Vector2 coord_frontRight = new Vector2(1, 1);
	public static Vector2 coord_backLeft = new Vector2(0, 0);
	public static Vector2 coord_backRight = new Vector2(1, 0);
}
