/*
 * Keeps a process-wide list of calculation objects so background work can be stopped from one
 * place. Each instance adds itself to the static list when it is constructed, Abort stops its
 * thread and removes it, and AbortAll aborts every instance registered at the moment of the call.
 * The nested delegates are the callback signatures used to hand results back.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace LorreNix.MathFunctions
{
    public class CalculationThread
    {
        public static List<CalculationThread> calculationThreads = new List<CalculationThread>();
        protected Thread thread;
        protected bool threadRunning = false;

        /// <summary>
        /// Registration happens here, so every subclass instance is in the list until Abort removes
        /// it.
        /// </summary>
        protected CalculationThread()
        {
            calculationThreads.Add(this);
        }

        public void Abort()
        {
            // Exceptions from aborting or removing are swallowed, so a caller never sees a failure
            // from this call.
            try
            {
                if (thread != null)
                {
                    thread.Abort();
                }
                if (calculationThreads != null && calculationThreads.Contains(this))
                {
                    calculationThreads.Remove(this);
                }
            }
            catch (Exception) { }
        }

        public static void AbortAll()
        {
            // Iterates over a copy because each Abort removes its instance from the list, which
            // would otherwise change the collection during enumeration.
            foreach (CalculationThread calculationThread in calculationThreads.ToArray())
            {
                calculationThread?.Abort();
            }
        }

        public delegate void CallBackVector2(Vector2 vector2);
        public delegate void CallBackFloat(float value);
        public delegate void CallBackTexture(Texture2D texture);
        public delegate void CallBackComplexArray(System.Numerics.Complex[] array);
        public delegate void CallBackEllipse(MathUtilities.Ellipse ellipse);
    }
}
