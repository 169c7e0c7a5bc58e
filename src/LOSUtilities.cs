/*
 * Static maths and physics helpers: quadratic roots, angles wrapped into 0–360, a vector's heading
 * in the XZ or XY plane, filtered sphere-cast hits and an unclamped inverse lerp.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LorreNix.PlatformPackage.StaticVR;

public static class LOSUtilities
{
	/// <summary>
	/// Calcule la solution d'une équation ax^2+bx+c
	/// </summary>
	public static float[] SolveEquation(float a, float b, float c)
	{
		// Calcul du discriminant
		float d = (b * b) - 4 * (a * c);
		// Si le discriminant negatif on aura 0 solution
		if (d < 0)
		{
			return new float[] { };
		}
		// Si le discriminant est 0 on aura 1 solution
		else if (d == 0)
		{
			return new float[] { -b / (2 * a) };
		}
		// Si le discriminant est positif on aura 2 solutions
		else
		{
			// For a=1, b=-3, c=2 the discriminant is 1, giving 1 then 2; the smaller root comes
			// first when a is positive.
			return new float[] { (-b - Mathf.Sqrt(d)) / (2 * a), (-b + Mathf.Sqrt(d)) / (2 * a) };
		}
	}

	/// <summary>
	/// Renvoie un résultat d'angle en Degré pour etre dans 0 et 360°
	/// </summary>
	public static float AbsoluteAngleDeg(float angle)
	{
		// Adding 360 until the angle is non-negative and then taking the remainder maps -30 to 330
		// and 370 to 10; the float version keeps fractions.
		while (angle < 0)
		{
			angle += 360;
		}

		return angle % 360;
	}

	public static int AbsoluteAngleDeg(int angle)
	{
		while (angle < 0)
		{
			angle += 360;
		}

		return angle % 360;
	}

	/// <summary>
	/// Calcule l'angle par rapport à l'axe X dans le plan XZ
	/// </summary>
	public static float AbsoluteAngleXZ(this Vector3 vector)
	{
		Vector3 from = new Vector3(1, 0, 0);
		Vector3 axis = new Vector3(0, 1, 0);

		float angle = Vector3.SignedAngle(from, vector, axis);

		// SignedAngle returns -180 to 180 and negatives are shifted up, so +Z about Y reads -90
		// and becomes 270, while a zero angle comes back as 360.
		return angle > 0 ? angle : 360 + angle;
	}

	/// <summary>
	/// Calcule l'angle par rapport à l'axe X dans le plan XY
	/// </summary>
	public static float AbsoluteAngleXY(this Vector3 vector)
	{
		Vector3 from = new Vector3(1, 0, 0);
		Vector3 axis = new Vector3(0, 0, 1);

		float angle = Vector3.SignedAngle(from, vector, axis);

		return angle > 0 ? angle : 360 + angle;
	}


	public static List<GameObject> SphereRaycastFromTo(Vector3 start, Vector3 destination, float radius, Predicate<Collider> filter)
	{
		Vector3 influencedDirection = destination - start;
		Vector3 dir = influencedDirection.normalized;
		float influencedDistance = influencedDirection.magnitude;

		// The sphere travels the whole segment, and every collider that passes the filter adds its
		// GameObject, so an object hit through two colliders appears twice.
		RaycastHit[] hits = Physics.SphereCastAll(start, radius, dir, influencedDistance);

		List<GameObject> props = new List<GameObject>();

		foreach (RaycastHit hit in hits)
		{
			if (filter(hit.collider))
			{
				props.Add(hit.collider.gameObject);
			}
		}

		return props;
	}

	public static float InverseLerpUnclamped(float a, float b, float r)
	{
		// Equal ends return 0 instead of dividing by zero; otherwise r=12 between 0 and 8 gives
		// 1.5.
		if (b == a) return 0;
		return (r - a) / (b - a);
	}
}
