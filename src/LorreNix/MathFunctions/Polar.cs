/*
 * Renders a point trajectory as a polar strip texture on a worker thread. Each texture column
 * samples the trajectory at an even fraction of its length and takes its colour from the direction
 * of that point from the mean of all points. The column is filled from the bottom in proportion to
 * the point's distance from the mean, and the rest is white. A coroutine waits on the inherited
 * threadRunning flag and then passes the texture to the callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Threading;
using System;
using LorreNix.MathFunctions;

namespace LorreNix.MathFunctions
{
    public class Polar : CalculationThread
    {
        private Color[] colorTable;
        private Vector2Int textureSize;
        private Gradient polarColors;

        private CallBackTexture callback_textureReady;

        public static void StartCalculation(MonoBehaviour caller, List<Vector2> data, Vector2Int textureSize, Gradient waveletColors, CallBackTexture callback_textureReady)
        {
            Debug.Log("Start polar calculation");
            new Polar(caller, data, textureSize, waveletColors, callback_textureReady);
        }

        public Polar(MonoBehaviour caller, List<Vector2> data, Vector2Int textureSize, Gradient polarColors, CallBackTexture callback_textureReady)
        {
            this.textureSize = textureSize;
            this.polarColors = polarColors;
            this.callback_textureReady = callback_textureReady;
            caller.StartCoroutine(CoroutinePolar(data));
        }

        private IEnumerator CoroutinePolar(List<Vector2> data)
        {
            threadRunning = true;
            try
            {
                thread = new Thread(() =>
                {
                    ThreadedPolar(data);
                });
                thread.Start();
            }
            catch (Exception e)
            {
                Debug.LogError("Exception catch on polar thread start : " + e.Message + ". Starting function in main thread...");
                ThreadedPolar(data);
            }
            yield return new WaitWhile(() => threadRunning);
            
            callback_textureReady?.Invoke(GetTexture());
        }

        public bool IsPolarReady()
        {
            return !threadRunning && colorTable != null;
        }

        public Texture2D GetTexture()
        {
            if (!IsPolarReady())
                return null;

            Texture2D texture = new Texture2D(textureSize.x, textureSize.y);
            texture.SetPixels(colorTable);
            texture.Apply();
            return texture;
        }

        private void ThreadedPolar(List<Vector2> data)
        {
            Debug.Log("New " + "polar" + " thread started");
            // This is allocated before the empty check, so empty data still yields an all-zero,
            // transparent texture once the flag drops.
            colorTable = new Color[textureSize.x * textureSize.y];
            threadRunning = true;
            if (data.Count == 0)
            {
                //File empty
                threadRunning = false;
                return;
            }
            Vector2 CoG = MathUtilities.Average<Vector2>(data);
            // Distances at or above √2/2 ≈ 0.707 fill the whole column, and a distance of 0.354
            // fills about half.
            float maxValue = Mathf.Sqrt(2) / 2;

            for (int x = 0; x < textureSize.x; x++)
            {
                int lowerIndex = Mathf.FloorToInt((float)data.Count * (float)x / textureSize.x);
                int upperIndex = Mathf.Clamp(lowerIndex + 1, 0, data.Count - 1);
                // Column x maps to index Count·x/width: with 100 points over 50 columns, x = 7
                // lands exactly on index 14 and the last column on 98. upperIndex is clamped, so a
                // single point interpolates with itself.
                Vector2 position = Vector2.Lerp(data[lowerIndex], data[upperIndex], Mathf.InverseLerp(lowerIndex, upperIndex, (float)data.Count * (float)x / textureSize.x));
                // The angle is in degrees, from -180 to 180, measured from the +x axis.
                float angle = Vector2.SignedAngle(Vector2.right.normalized, (position - CoG).normalized);
                float distance = Vector2.Distance(position, CoG);
                for (int y = 0; y < textureSize.y; y++)
                {
                    // Pixels are stored row by row from y = 0, the order SetPixels expects.
                    colorTable[y * textureSize.x + x] = ((float)y / (float)textureSize.y) <= distance / maxValue ? ColorFromAngle(angle) : Color.white;
                }
            }

            threadRunning = false;
        }

        private Color ColorFromAngle(float angle)
        {
            // Wraps the angle into [0, 360) before mapping it onto the gradient, so -90 becomes
            // 270 and samples the gradient at 0.75.
            while (angle < 0)
            {
                angle += 360;
            }
            angle %= 360;

            return polarColors.Evaluate(Mathf.InverseLerp(0, 360, angle));
        }
    }
}
