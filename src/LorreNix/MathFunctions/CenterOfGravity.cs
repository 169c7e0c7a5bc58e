/*
 * Clears a UI container and places a copy of a template at each centre-of-gravity point, using the
 * point as the copy's anchor inside the container. The points are split into six equal consecutive
 * groups, one group per template.
 */
using System.Collections.Generic;
using UnityEngine;
using LorreNix.MathFunctions;

namespace LorreNix.MathFunctions
{
    public class CenterOfGravity
    {
        public static void StartCalculation(List<Vector2> CoGs, RectTransform container, List<RectTransform> templates)
        {
            if (CoGs == null || CoGs.Count == 0 || CoGs.Count % 6 != 0 || templates == null || templates.Count != 6)
                return;

            int DataByThread = Mathf.RoundToInt((float)CoGs.Count / 6);
            for (int t = container.childCount - 1; t >= 0; t--)
            {
                GameObject.DestroyImmediate(container.GetChild(t).gameObject);
            }
            for (int i = 0; i < DataByThread * 6; i++) //Draw every articulation CoG
            {
                // The group index is i divided by the group size, so with 12 points, points 0–1
                // use template 0 and points 10–11 use template 5.
                int currentLine = Mathf.FloorToInt(i / (float)DataByThread);
                if (templates[currentLine])
                {
                    RectTransform c = GameObject.Instantiate(templates[currentLine], container);
                    c.anchorMin = c.anchorMax = CoGs[i];
                }
            }
        }
    }
}
