/*
 * Attribute that keeps the maximum given as its argument, e.g. [TOD_Max(1)], in max.
 */
using UnityEngine;

public class TOD_MaxAttribute : PropertyAttribute
{
	public float max;
	public TOD_MaxAttribute(float max)
	{
		this.max = max;
	}
}
