/*
 * Turns bound and balance measurements into normalised 2D positions and places template markers at
 * them in a UI container. The list overload first checks the inputs: all three lists match in
 * length and are non-empty multiples of six, and six templates exist. It then clears the container
 * and, for each item, runs the single-item overload with a callback that creates that item's
 * template.
 */
using System.Collections.Generic;
using UnityEngine;
using LorreNix.MathFunctions;

namespace LorreNix.MathFunctions
{
    public class StrategyAnalysis
    {
        
        public static void StartCalculation(Vector2 minBound, Vector2 maxBound, float equilibrium, CalculationThread.CallBackVector2 callBack_normalizedPosition)
        {
            //Distance
            float distance = Mathf.Clamp01(1f - (maxBound - minBound).magnitude);

            // x is 1 minus the length of the bounds' diagonal, clamped to [0, 1]. Bounds (0.2,
            // 0.3) to (0.5, 0.7) span (0.3, 0.4), length 0.5, giving 0.5, and any diagonal of 1 or
            // more gives 0.
            if(callBack_normalizedPosition != null) callBack_normalizedPosition.Invoke(new Vector2(distance, Mathf.Clamp01(equilibrium)));
        }

        public static void StartCalculation(List<Vector2> minBounds, List<Vector2> maxBounds, List<float> equilibriums, RectTransform container, List<RectTransform> templates)
        {
            if (minBounds == null || minBounds.Count == 0 || minBounds.Count % 6 != 0 || maxBounds == null || maxBounds.Count == 0 || maxBounds.Count % 6 != 0 || equilibriums == null || equilibriums.Count == 0 || equilibriums.Count % 6 != 0 || templates == null || templates.Count != 6 || equilibriums.Count != maxBounds.Count || maxBounds.Count != minBounds.Count)
                return;

            int DataByThread = Mathf.RoundToInt((float)minBounds.Count / 6);
            for(int t = container.childCount - 1; t >= 0; t--)
            {
                GameObject.DestroyImmediate(container.GetChild(t).gameObject);
            }
            for (int i = 0; i < DataByThread * 6; i++)
            {
                // Items are split into six consecutive groups, one per template, and the callback
                // runs synchronously inside each iteration.
                int currentLine = Mathf.FloorToInt(i / (float)DataByThread);
                StartCalculation(minBounds[i], maxBounds[i], equilibriums[i], delegate (Vector2 vector2) { if (templates[currentLine]) { RectTransform r = GameObject.Instantiate(templates[currentLine], container); r.anchorMin = r.anchorMax = vector2; } });
            }
        }
    }
}
