/*
 * Numeric helpers shared by the analysis classes: generic sum and mean, population variance and
 * covariance, least-squares line fitting, rotation about a point, line angle and point-to-line
 * distance. It also holds an ellipse type that is sized from a point cloud. The generic helpers
 * use dynamic, so T must support + and division by an int at run time. The line helpers all
 * describe a line as y = slope·x + origin.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

namespace LorreNix.MathFunctions
{
    public static class MathUtilities
    {
        public static T Somme<T>(List<T> data)
        {
            // default(T) is zero for numeric and vector types, so the sum starts from zero, and
            // the + operator is resolved at run time for each element.
            dynamic sum = default(T);
            foreach (dynamic d in data)
            {
                sum += d;
            }

            return (T)sum;
        }

        public static T Average<T>(List<T> data)
        {
            dynamic sum = default(T);
            foreach (dynamic d in data)
            {
                sum += d;
            }

            // This divides by Count, so the list must be non-empty.
            dynamic average = sum / data.Count;
            return (T)average;
        }

        public static float Variance(List<float> data)
        {
            if (data == null || data.Count == 0)
            {
                return 0;
            }

            #region Simplified formula
            float mean = Average<float>(data); //Average
            float variance = 0;
            foreach (float d in data)
            {
                variance += Mathf.Pow(d - mean, 2);
            }

            // Divides by N, not N - 1: [1, 3] has mean 2 and variance (1 + 1) / 2 = 1.
            variance /= data.Count;
            return variance;
            #endregion
        }

        public static float StandardDeviation(List<float> data)
        {
            return Mathf.Sqrt(Variance(data));
        }

        public static float Covariance(List<Vector2> data)
        {
            Vector2 E = Average<Vector2>(data);

            float covariance = 0;
            foreach (var d in data)
            {
                covariance += (d.x - E.x) * (d.y - E.y);
            }

            return data.Count > 0 ? covariance / data.Count : 0;
        }

        public static Vector2 RotateToward(Vector2 x, Vector2 ellispeCenter, float rad) //RotateTowardEllipseCenter
        {
            return Rotate(x - ellispeCenter, rad) + ellispeCenter;
        }

        public static Vector2 Rotate(Vector2 v, float rad)
        {
            var sin = Mathf.Sin(rad);
            var cos = Mathf.Cos(rad);
            var tx = v.x;
            var ty = v.y;
            v.x = (cos * tx) - (sin * ty);
            v.y = (sin * tx) + (cos * ty);
            return v;
        }

        public static void GetLinearRegression(List<Vector2> data, out float slope, out float origin)
        {
            if (data == null || data.Count == 0)
            {
                slope = 0;
                origin = 0;
                return;
            }

            float SXY = Somme<float>(data.Select(x => x.x * x.y).ToList());
            float SX = Somme<float>(data.Select(x => x.x).ToList());
            float SXX = Somme<float>(data.Select(x => x.x * x.x).ToList());
            float SY = Somme<float>(data.Select(x => x.y).ToList());
            // Ordinary least squares. For (0,1), (1,3), (2,5) the sums are SXY 13, SX 3, SXX 5 and
            // SY 9, giving slope (39 - 27)/(15 - 9) = 2 and origin (9 - 6)/3 = 1. When every x is
            // equal, the denominator is zero and the slope becomes infinite or NaN.
            slope = ((float)data.Count * SXY - SX * SY) / ((float)data.Count * SXX - Mathf.Pow(SX, 2));
            origin = (SY - slope * SX) / (float)data.Count;
        }

        public static float GetLineTilt(float linearSlope)
        {
            // Infinite slopes from a vertical fit map to ±90 degrees, expressed in radians.
            if (float.IsPositiveInfinity(linearSlope))
            {
                return Mathf.PI / 2;
            }
            else if (float.IsNegativeInfinity(linearSlope))
            {
                return -Mathf.PI / 2;
            }
            else
            {
                // The angle from (1, slope) to the x axis is negated and converted to radians.
                // Slope 1 gives π/4, and results stay between -π/2 and π/2.
                return -Vector2.SignedAngle(new Vector2(1, linearSlope), Vector2.right) * Mathf.Deg2Rad;
            }
        }

        public static float DistanceToLine(Vector2 point, float slope, float origin)
        {
            // The line is rewritten as slope·x - y + origin = 0. The point (0, 0) measured against
            // y = x + 1 gives 1/√2 ≈ 0.707.
            float A = slope;
            float B = -1;
            float C = origin;// b

            //ref : https://fr.wikipedia.org/wiki/Distance_d%27un_point_%C3%A0_une_droite_dans_le_plan#%C3%89quation_r%C3%A9duite_de_droite
            return Mathf.Abs(A * point.x + B * point.y + C) / Mathf.Sqrt(A * A + B * B);
        }

        [Serializable]
        public class Ellipse
        {
            public float A;
            public float B;
            public Vector2 Center;
            public float Rotation;

            public Ellipse(Vector2 center, float length, float width, float rotation)
            {
                // The stored values are semi-axes, half the full length and width.
                this.A = length / 2.0f;
                this.B = width / 2.0f;
                this.Center = center;
                this.Rotation = rotation;
            }

            public Vector2 GetCoordinatesFromAngle(float angle)
            {
                // Gives the point at the given angle (in radians) on the axis-aligned ellipse,
                // rotated by Rotation radians and moved to Center.
                float x = A * Mathf.Cos(angle) * Mathf.Cos(Rotation) - B * Mathf.Sin(angle) * Mathf.Sin(Rotation) + Center.x;
                float y = A * Mathf.Cos(angle) * Mathf.Sin(Rotation) + B * Mathf.Sin(angle) * Mathf.Cos(Rotation) + Center.y;
                return new Vector2(x, y);
            }

            public float GetEllipseArea()
            {
                return Mathf.PI * A * B;
            }

            public void GizmosDrawEllipse(int points = 360)
            {
                float StepSize = 360.0f / (float)points;
                for (float angle = 0; angle < 360.0f; angle += StepSize)
                {
                    // Each segment joins consecutive steps, and the last one ends at 360 degrees,
                    // which closes the loop at the start point.
                    Gizmos.DrawLine(GetCoordinatesFromAngle(angle * Mathf.Deg2Rad), GetCoordinatesFromAngle((angle + StepSize) * Mathf.Deg2Rad));
                }
            }

            public static float GetEllipseWidth_ConfidenceRegion90(List<Vector2> data, float mainLine_slope, float mainLine_origin)
            {
                List<float> distance = new List<float>(data.Select(x => MathUtilities.DistanceToLine(x, mainLine_slope, mainLine_origin)));

                // The width comes from distances to the main axis: a mean squared distance of 0.01
                // gives 2·√(4.6 · 0.01) ≈ 0.43.
                return 2 * Mathf.Sqrt(4.6f * distance.Average(d => d * d));
            }

            public static float GetEllipseLength_ConfidenceRegion90(List<Vector2> data, float mainLine_slope, float mainLine_origin, Vector2 pivot)
            {
                // Distances to the line through the pivot perpendicular to the main axis measure
                // the spread along the main axis. The length uses the same scaling as the width.
                float perpendicularLine_slope = -1 / mainLine_slope;
                float perpendicularLine_origin = pivot.y - perpendicularLine_slope * pivot.x;

                List<float> distance = new List<float>(data.Select(x => MathUtilities.DistanceToLine(x, perpendicularLine_slope, perpendicularLine_origin)));

                return 2 * Mathf.Sqrt(4.6f * distance.Average(d => d * d));
            }
        }
    }
}
