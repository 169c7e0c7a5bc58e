/*
 * Component holding altitude, azimuth, distance and size values; its helper walks up the parents
 * and returns the first T found, or null if none has one.
 */
using UnityEngine;

public class TOD_Billboard : MonoBehaviour
{
	private T GetComponentInParents<T>() where T : Component
	{
		Transform currentTransform = transform;
		T t = currentTransform.GetComponent<T>();

		while (t == null && currentTransform.parent != null)
		{
			currentTransform = currentTransform.parent;
			t = currentTransform.GetComponent<T>();
		}

		return t;
	}

	public float Altitude;
	public float Azimuth;
	public float Distance = 1f;
	public float Size = 1f;
}
