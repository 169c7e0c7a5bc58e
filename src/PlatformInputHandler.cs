/*
 * Turns the eight corner weights of the two platform halves into a centre of pressure. From that
 * it derives a displacement, lean angles in degrees and a position scaled so that 8 degrees reads
 * 1. Every call reads the sensors again through GetCOP.
 */
using UnityEngine;
using LorreNix.PlatformPackage.StaticVR;

public static class PlatformInputHandler
{
	public static Vector2 GetDisplacement_cm()
	{
		Vector2 sensorArea = PlatformDimensions.sensorArea;

		Vector2 COP = GetCOP();

		// The scaling is component-wise, so a COP of ±1 becomes half the sensor area in each
		// direction.
		return COP / 2 * sensorArea;
	}

	public static Vector2 GetFinalPosition(float patientHeight)
	{
		var angles = GetLeanAngles(patientHeight);
		// Each angle is divided by 8, so a 4-degree lean gives 0.5 and -8 gives -1.
		return new Vector2(LOSUtilities.InverseLerpUnclamped(0, 8, angles.x), LOSUtilities.InverseLerpUnclamped(0, 8, angles.y));
	}

	public static Vector2 GetLeanAngles(float patientHeight)
	{
		Vector2 displacement = GetDisplacement_cm();
		float angleX = Mathf.Asin(displacement.x / (patientHeight * 0.5527f)) * Mathf.Rad2Deg;
		// Before the arcsine, the forward axis is offset by 0.14 of one half's sensor spacing;
		// both axes divide by 0.5527 of the patient height.
		float angleY = Mathf.Asin((displacement.y + 0.14f * PlatformDimensions.singleSensorsCenters.y) / (patientHeight * 0.5527f)) * Mathf.Rad2Deg;

		return new Vector2(angleX, angleY);
	}

	public static Vector2 GetCOP()
	{
		float LFL = StaticVR_Manager.Input.GetLeftFrontLeftWeight(true);
		float LFR = StaticVR_Manager.Input.GetLeftFrontRightWeight(true);
		float LRL = StaticVR_Manager.Input.GetLeftRearLeftWeight(true);
		float LRR = StaticVR_Manager.Input.GetLeftRearRightWeight(true);

		float weightLeft = LFL + LFR + LRL + LRR;

		float RFL = StaticVR_Manager.Input.GetRightFrontLeftWeight(true);
		float RFR = StaticVR_Manager.Input.GetRightFrontRightWeight(true);
		float RRL = StaticVR_Manager.Input.GetRightRearLeftWeight(true);
		float RRR = StaticVR_Manager.Input.GetRightRearRightWeight(true);

		float weightRight = RFL + RFR + RRL + RRR;

		Vector2 leftCOP = new Vector2(0, 0);
		// A half with no load keeps its COP at the origin instead of dividing by zero.
		if (weightLeft != 0)
		{
			leftCOP = (LFL * PlatformDimensions.coord_frontLeft
								+ LFR * PlatformDimensions.coord_frontRight
								+ LRL * PlatformDimensions.coord_backLeft
								+ LRR * PlatformDimensions.coord_backRight) / weightLeft;
		}

		Vector2 rightCOP = new Vector2(0, 0);
		if (weightRight != 0)
		{
			rightCOP = (RFL * PlatformDimensions.coord_frontLeft
									+ RFR * PlatformDimensions.coord_frontRight
									+ RRL * PlatformDimensions.coord_backLeft
									+ RRR * PlatformDimensions.coord_backRight) / weightRight;
		}

		// Each half's 0–1 x is squeezed into its share of the full width: with k the ratio of half
		// to full width, the left half spans 0 to k and the right half spans 1−k to 1.
		Vector2 leftProjectedCOP = new Vector2(leftCOP.x * PlatformDimensions.singleSensorsCenters.x / PlatformDimensions.sensorArea.x, leftCOP.y);

		Vector2 rightProjectedCOP = new Vector2(1 - PlatformDimensions.singleSensorsCenters.x / PlatformDimensions.sensorArea.x + rightCOP.x * PlatformDimensions.singleSensorsCenters.x / PlatformDimensions.sensorArea.x, rightCOP.y);

		// Barycentre entre LEFTCOP et RIGHTCOP

		Vector2 totalCOP = new Vector2(0, 0);
		if (weightLeft + weightRight != 0)
		{
			totalCOP = (leftProjectedCOP * weightLeft + rightProjectedCOP * weightRight) / (weightLeft + weightRight);
		}

		// Maps 0–1 onto -1 to 1; equal load on all sensors gives (0,0), and an empty platform
		// gives (-1,-1).
		return totalCOP * 2 - new Vector2(1, 1);
	}
}
