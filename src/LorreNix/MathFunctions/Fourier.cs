/*
 * Computes the one-sided discrete Fourier spectrum of a sample series and can render its
 * magnitudes as a one-pixel-wide colour strip. The asynchronous path runs the transform on a
 * worker thread and waits in a coroutine on the inherited threadRunning flag. It then passes the
 * texture and the complex spectrum to callbacks. The synchronous path runs on the calling thread,
 * draws no strip, and calls only the array callback. The sampling rate comes from Unity's fixed
 * time step, so bin frequencies assume one sample per fixed step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Threading;
using System;
using LorreNix.MathFunctions;
using System.Numerics;

namespace LorreNix.MathFunctions
{
    public class Fourier : CalculationThread
    {
        private Color[] colorTable;
        private int textureSize;
        private Gradient fourierColors;

        private class WaveletParameters
        {
            public int timeCount = 256;
            public int frequencyCount = 256;
            public int frequencyMin = 10;     //Hz
            public int frequencyMax = 999;    //Hz
            public int sampling = 75;         //Hz

            public float GetFrequency(int freqIndex)
            {
                // Maps an index to a frequency on a logarithmic curve that falls as the index
                // rises. With the defaults, index 0 gives 0.1 + 9.89 × 0.99 ≈ 9.89, index 128
                // gives 0.1 + 9.89 × 0.09 ≈ 0.99, and index 256 gives 0.1.
                return (((float)frequencyMin / 100) + ((float)frequencyMax - (float)frequencyMin) / 100 * (Mathf.Pow(10f, 2f * (1f - ((float)freqIndex / (float)frequencyCount))) - 1) / Mathf.Pow(10f, 2f));
            }
        }

        private WaveletParameters waveletParameters = new WaveletParameters();
        private CallBackTexture callback_textureReady;
        private CallBackComplexArray callback_arrayReady;

        public static void StartCalculation(MonoBehaviour caller, List<float> data, int textureSize, Gradient waveletColors, CallBackTexture callback_textureReady, CallBackComplexArray callback_arrayReady)
        {
            Debug.Log("Start " + "fourier" + " async calculation");
            new Fourier(caller, data, textureSize, waveletColors, callback_textureReady, callback_arrayReady);
        }

        public static void StartCalculation(List<float> data, CallBackComplexArray callback_arrayReady)
        {
            Debug.Log("Start " + "fourier" + " sync calculation");
            new Fourier(data, callback_arrayReady);
        }

        public Fourier(MonoBehaviour asyncCaller, List<float> data, int textureSize, Gradient fourierColors, CallBackTexture callback_textureReady, CallBackComplexArray callback_arrayReady)
        {
            this.textureSize = textureSize;
            this.fourierColors = fourierColors;
            this.callback_textureReady = callback_textureReady;
            this.callback_arrayReady = callback_arrayReady;
            // A fixed step of 0.02 s gives a sampling rate of 50.
            waveletParameters.sampling = Mathf.RoundToInt(1 / Time.fixedDeltaTime);
            asyncCaller.StartCoroutine(CoroutineFourier(data));
        }

        public Fourier(List<float> data, CallBackComplexArray callback_arrayReady)
        {
            // A size of zero gives colorTable length zero, so the colour loop in ThreadedFourier
            // does not run.
            textureSize = 0;
            fourierColors = new Gradient();
            this.callback_arrayReady = callback_arrayReady;
            waveletParameters.sampling = Mathf.RoundToInt(1 / Time.fixedDeltaTime);
            ThreadedFourier(data);

            if(callback_arrayReady != null)
            {
                callback_arrayReady.Invoke(GetResults());
            }
        }

        private IEnumerator CoroutineFourier(List<float> data)
        {
            threadRunning = true;
            try
            {
                thread = new Thread(() =>
                {
                    ThreadedFourier(data);
                });
                thread.Start();
            }
            catch(Exception e)
            {
                Debug.LogError("Exception catch on fourier thread start : " + e.Message + ". Starting function in main thread...");
                ThreadedFourier(data);
            }
            yield return new WaitWhile(() => threadRunning);
            
            callback_textureReady?.Invoke(GetTexture());
            callback_arrayReady?.Invoke(GetResults());
        }

        public bool IsFourierReady()
        {
            // colorTable is set as soon as the worker starts, so the flag check is what marks
            // completion.
            return !threadRunning && colorTable != null;
        }

        public Texture2D GetTexture()
        {
            if (!IsFourierReady())
                return null;

            Texture2D texture = new Texture2D(1, textureSize);
            texture.SetPixels(colorTable);
            texture.Apply();
            return texture;
        }

        public Complex[] GetResults()
        {
            return result;
        }

        private Complex[] result;
        private void ThreadedFourier(List<float> data)
        {
            Debug.Log("New " + "fourier" + " thread started");
            // This is allocated before the empty check, so IsFourierReady can become true even for
            // empty input.
            colorTable = new Color[textureSize];
            threadRunning = true;
            if (data.Count == 0)
            {
                //File empty
                threadRunning = false;
                return;
            }

            // Only bins below half the sample count are kept. The division is an integer division
            // before Mathf.FloorToInt, so 7 samples give 3 bins.
            result = new Complex[Mathf.FloorToInt(data.Count / 2)];
            for (int k = 0; k < Mathf.FloorToInt(data.Count / 2); k++)
            {
                double sumReal = 0;
                double sumImag = 0;
                for (int t = 0; t < data.Count; t++)
                {
                    sumReal += data[t] * Mathf.Cos(2 * Mathf.PI * k * t / data.Count);
                    sumImag += data[t] * Mathf.Sin(2 * Mathf.PI * k * t / data.Count);
                }
                // The sine sum is negated to match the e^(-i2πkt/N) sign convention.
                result[k] = new Complex(sumReal, -sumImag);
            }

            for (int r = 0; r < textureSize && result.Length > 0; r++)
            {
                // Row r samples the frequency curve at index frequencyCount·r/textureSize and is
                // written from the top, so the top row holds the highest frequency and the bottom
                // row the lowest.
                float frequency = waveletParameters.GetFrequency(Mathf.RoundToInt((float)waveletParameters.frequencyCount * r / textureSize));

                // The frequency becomes a fractional bin f·N/fs, and the magnitude is interpolated
                // between its two neighbours. With N = 300, fs = 50 and f ≈ 0.99 the position is
                // 5.94, so bins 5 and 6 are blended at 0.94. Clamping holds out-of-range
                // frequencies on the nearest bin.
                int lowerIndex = Mathf.Clamp(Mathf.FloorToInt(data.Count * frequency / waveletParameters.sampling), 0, result.Length - 1);
                int upperIndex = Mathf.Clamp(lowerIndex + 1, 0, result.Length - 1);
                float magnitude = Mathf.Lerp((float)result[lowerIndex].Magnitude, (float)result[upperIndex].Magnitude, Mathf.InverseLerp(lowerIndex, upperIndex, data.Count * frequency / waveletParameters.sampling));
                
                colorTable[textureSize - 1 - r] = ColorFromValue(magnitude, frequency);
            }

            threadRunning = false;
        }

        private Color ColorFromValue(float magnitude, float frequency)
        {
            // The magnitude is divided by the square root of the rounded sampling·5/frequency and
            // then offset by one. A zero magnitude therefore gives log 1 = 0 and samples the
            // gradient at its start.
            float val = magnitude / Mathf.Sqrt(Mathf.Round(waveletParameters.sampling * 5 / frequency)) + 1;
            float v = 2 * Mathf.Log(val);
            return fourierColors.Evaluate(0.2f * Mathf.Sqrt(v));
        }

        public static float FourierIndexToFrequency(int index, int dataCount, float samplingFrequency)
        {
            return index * samplingFrequency / dataCount;
        }

        public static float MaximalFrequency(Complex[] spectrum)
        {
            // Index 0, the constant term, is skipped, and ties keep the lower index.
            int frequencyIndex = 1;
            for (int i = 2; i < spectrum.Length; i++)
            {
                frequencyIndex = spectrum[i].Magnitude > spectrum[frequencyIndex].Magnitude ? i : frequencyIndex;
            }
            // The sample count is rebuilt as twice the spectrum length, which is exact for even
            // counts. With 150 bins, a peak at bin 6 and a 50 Hz rate, the result is 6·50/300 = 1
            // Hz.
            return FourierIndexToFrequency(frequencyIndex, spectrum.Length * 2, 1 / Time.fixedDeltaTime);
        }
    }
}
