/*
 * Global game state shared as static fields: the current mode, tuning values, per-mode slider
 * ranges, tracker readings and the hit and miss counts behind the score. Fields are read and
 * written directly, and nothing signals a change.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Variables
{
	public enum Mode
	{
		Head,
		Back,
		Feet
	}

	public enum Lane
	{
		LEFT,
		RIGHT,
		CENTER
	}

	public static float scaleEnvi = 15;
	public static Mode mode = Mode.Feet;


	public static float speedPlane
	{
		// Derived on every read, so it follows speedDoors: 0.45 gives 0.225.
		get { return speedDoors / 2; }
	}

	public static float holdingTime = 3f;
	public static float restTime = 1f;
	public static bool hasDecor = true;
	public static float fixedDistancebtwn = 10;
	public static float marginDistance = 2f;
	public static float marginTime = 1f;

	public static float maxTurnAngle = 45;
	public static float maxBackAngle = 40;
	public static bool isTimer = false;
	public static float timer = 300;

	public static float speedDoors = 0.45f;

	public static float stabilityEpsilon = 0.4f;
	public static float valSnap = 4;
	public static float valSnapFeet = 0.5f;



	/// <summary>
	/// Computed once at type initialization from scaleEnvi: 0.5 × 15 = 7.5, and limitHorizontal
	/// below gives (3.75 + 0.3) × 15 = 60.75. Later changes to scaleEnvi update neither value.
	/// </summary>
	public static float lengthDoorSpawner = 0.5f * scaleEnvi;
	public static float offsetHeight = 0f;
	public static float limitHorizontal = (lengthDoorSpawner / 2 + 0.3f) * scaleEnvi;
	public static float doorMaxPosition = 1f;
	public static float doorLength = 0f;
	public static float lastDoorAmplitude = 0f;
	public static bool isSmooth = false;
	public static float coefLerp = 0.04f;

	public static float limitBendForward = 30;
	public static float patientHeight = 165;

	public static Color colorGreen = new Color32(7, 106, 0, 255);
	public static Color colorRed = new Color32(197, 0, 21, 255);

	public static Vector3 positionScore = new Vector3(0, 0.4f, 2);
	public static float offsetYScore = 10;

	/// <summary>
	/// Feet uses a 0.5–8 range shown with one decimal; Back and Head use 10–90 as whole numbers.
	/// </summary>
	public static Dictionary<Mode, SliderSettings> amplitudeSliderSettings = new Dictionary<Mode, SliderSettings> {
		{ Mode.Back, new SliderSettings { Min = 10, Max = 90, Value = 25, Format = "F0" } },
		{ Mode.Head, new SliderSettings { Min = 10, Max = 90, Value = 25, Format = "F0" } },
		{ Mode.Feet, new SliderSettings { Min = 0.5f, Max = 8, Value = 4, Format = "F1" } }
	};

	public static Vector3 eulerRealTracker = Vector3.zero;

	public static float angleTracker = 0;

	public static float horizontalAxe = 0;

	public static int missed = 0;
	public static int success = 0;

	public static float getScore
	{
		get
		{
			// The float cast avoids integer division; 3 successes and 1 miss give 75, and no
			// attempts give 0.
			return missed + success == 0 ? 0 : (float)success / (missed + success) * 100;
		}
	}

	public static bool gameIsPaused = true;

}
