/*
 * Attribute that keeps the minimum given as its argument, e.g. [TOD_Min(0)], in min.
 */
using UnityEngine;

public class TOD_MinAttribute : PropertyAttribute
{
	public float min;
	public TOD_MinAttribute(float min)
	{
		this.min = min;
	}
}
