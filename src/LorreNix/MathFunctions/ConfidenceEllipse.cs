/*
 * Fits an ellipse to a 2D point cloud on a worker thread and passes it to a callback on the Unity
 * main thread. A coroutine on the caller starts the thread, checks the inherited threadRunning
 * flag each frame, and calls the callback once the worker clears the flag. The worker takes the
 * mean point as the centre and fits the main axis by least-squares regression. It sizes the
 * ellipse from the spread of distances to that axis and to its perpendicular.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Threading;
using LorreNix.MathFunctions;
using System;

namespace LorreNix.MathFunctions
{
    public class ConfidenceEllipse : CalculationThread
    {
        MathUtilities.Ellipse ellipse;
        CallBackEllipse callback_ellipseReady;

        //Constructor

        public static void StartCalculation(MonoBehaviour caller, List<Vector2> data, CallBackEllipse callback_ellipseReady)
        {
            Debug.Log("Start ellipse calculation");
            new ConfidenceEllipse(caller, data, callback_ellipseReady);
        }

        public ConfidenceEllipse(MonoBehaviour caller, List<Vector2> data, CallBackEllipse callback_ellipseReady)
        {
            this.callback_ellipseReady = callback_ellipseReady;
            caller.StartCoroutine(CoroutineEllipse(data));
        }

        //Coroutines

        IEnumerator CoroutineEllipse(List<Vector2> data)
        {
            threadRunning = true;
            try
            {
                thread = new Thread(() =>
                {
                    ThreadedEllipse(data);
                });
                thread.Start();
            }
            catch (Exception e)
            {
                Debug.LogError("Exception catch on polar thread start : " + e.Message + ". Starting function in main thread...");
                // If the thread cannot start, the same work runs here synchronously, so
                // threadRunning is already false and the wait below ends at once.
                ThreadedEllipse(data);
            }
            yield return new WaitWhile(() => threadRunning);

            // With empty data the ellipse field is never assigned, so the callback receives null.
            callback_ellipseReady?.Invoke(ellipse);
        }

        //Methods

        void ThreadedEllipse(List<Vector2> data)
        {
            Debug.Log("New " + "ellipse" + " thread started");
            threadRunning = true;
            if (data.Count == 0)
            {
                //File empty
                threadRunning = false;
                return;
            }
            Vector2 ellispeCenter = MathUtilities.Average<Vector2>(data);

            //Get main line
            float slope;
            float origin;
            MathUtilities.GetLinearRegression(data, out slope, out origin);
            float tilt = MathUtilities.GetLineTilt(slope);

            //Check ellipse direction
            float perpendicularSlope;
            float perpendicularOrigin;
            // The points are turned 90 degrees about the centre and fitted again. If the turned
            // cloud's line lies within 30 degrees of horizontal, the original cloud is steep, so
            // the main slope becomes the negative reciprocal of the turned slope, which undoes the
            // turn.
            MathUtilities.GetLinearRegression(data.Select(x => MathUtilities.RotateToward(x, ellispeCenter, Mathf.PI / 2)).ToList(), out perpendicularSlope, out perpendicularOrigin);
            if (Mathf.Abs(MathUtilities.GetLineTilt(perpendicularSlope)) < Mathf.PI / 6)
            {
                slope = -1 / perpendicularSlope;
                // The origin is recomputed so the replaced line passes through the centre.
                origin = ellispeCenter.y - slope * ellispeCenter.x;
                tilt = MathUtilities.GetLineTilt(slope);
            }

            //Get ellipse length and width
            float length = MathUtilities.Ellipse.GetEllipseLength_ConfidenceRegion90(data, slope, origin, ellispeCenter);
            float width = MathUtilities.Ellipse.GetEllipseWidth_ConfidenceRegion90(data, slope, origin);
            ellipse = new MathUtilities.Ellipse(ellispeCenter, length, width, tilt);

            threadRunning = false;
        }
    }
}
