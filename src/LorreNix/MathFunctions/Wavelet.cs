/*
 * Builds a wavelet spectrogram texture from a list of samples without blocking the caller.
 * StartCalculation creates a Wavelet, whose constructor starts a coroutine on the caller. That
 * coroutine launches ThreadedWavelet on a worker thread and polls the shared threadRunning and
 * progression fields each fixed update. The worker convolves the data with a complex wavelet per
 * frequency row, then interpolates the power grid into colorTable. Once the worker clears
 * threadRunning, the coroutine builds the Texture2D on the main thread and hands it to
 * callback_textureReady.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Threading;

namespace LorreNix.MathFunctions
{
    public class Wavelet : CalculationThread
    {
        /// <summary>
        /// Grid sizes and frequency range for the transform; frequencyMin and frequencyMax are in
        /// hundredths, so 10 and 999 give a range from 0.1 to 9.99.
        /// </summary>
        class WaveletParameters       
        {
            public int timeCount = 256;
            public int frequencyCount = 256;
            public int frequencyMin = 10;
            public int frequencyMax = 999;
            public int sampling = 75;
            /// <summary>
            /// Index 0 gives the highest frequency and larger indices fall off logarithmically.
            /// With the defaults, index 0 gives 0.1 + 9.89·99/100 ≈ 9.89, index 128 gives 0.1 +
            /// 9.89·9/100 ≈ 0.99, and index 255 gives ≈ 0.102.
            /// </summary>
            public float GetFrequency(int freqIndex) { return frequencyMin/100f + (frequencyMax-frequencyMin)/100f* (Mathf.Pow(10, 2f * (1f - freqIndex / (float)frequencyCount)) - 1) / Mathf.Pow(10, 2f); }
        }

        Color[] colorTable;
        Vector2Int textureSize;
        CallBackTexture callback_textureReady;
        CallBackFloat callback_progression;
        Gradient waveletColors;
        /// <summary>
        /// Written by the worker thread and read by the coroutine through GetProgression.
        /// </summary>
        float progression;
        /// <summary>
        /// The new instance is kept alive only by the coroutine it starts, and results come back
        /// only through the two callbacks.
        /// </summary>
        public static void StartCalculation(MonoBehaviour caller, List<float> data, Vector2Int textureSize, Gradient waveletColors, CallBackTexture callback_textureReady, CallBackFloat callback_progression)
        {
            Debug.Log("Start wavelet calculation");
            new Wavelet(caller,data,textureSize,waveletColors,callback_textureReady,callback_progression);
        }

        WaveletParameters waveletParameters = new WaveletParameters();
        protected Wavelet(MonoBehaviour caller, List<float> data, Vector2Int textureSize, Gradient waveletColors, CallBackTexture callback_textureReady, CallBackFloat callback_progression)
        {
            // The sampling rate is taken as fixed updates per second, so a fixedDeltaTime of 0.02
            // gives 50.
            waveletParameters.sampling = Mathf.RoundToInt(1f / Time.fixedDeltaTime);
            this.textureSize = textureSize;
            this.waveletColors = waveletColors;
            this.callback_textureReady = callback_textureReady;
            this.callback_progression = callback_progression;
            progression = 0;
            caller.StartCoroutine(CoroutineWavelet(data));
        }

        IEnumerator CoroutineWavelet(List<float> data)
        {
            threadRunning = true;
            try
            {
                // The lambda captures data, so the worker reads the caller's list while it runs.
                thread = new Thread(() => ThreadedWavelet(data));
                thread.Start();
            }
            catch(Exception e)
            {
                // If the thread cannot start, the whole transform runs synchronously on the main
                // thread before the polling loop begins.
                Debug.LogError("Exception catch on wavelet thread start : " + e.Message + ". Starting function in main thread...");
                ThreadedWavelet(data);
            }
            // Reports progress once per physics step until the worker clears threadRunning.
            while (threadRunning)
            {
                callback_progression?.Invoke(GetProgression());
                yield return new WaitForFixedUpdate();
            }
            callback_progression?.Invoke(GetProgression());
            // The texture is built here on the main thread rather than in the worker, since it
            // needs Unity's Texture2D API.
            callback_textureReady?.Invoke(GetTexture());
            yield return new WaitForFixedUpdate();
            Abort();
        }

        /// <summary>
        /// Ready means the worker has finished and colorTable has been allocated.
        /// </summary>
        bool IsWaveltReady() { return !threadRunning && colorTable != null; }

        Texture2D GetTexture()
        {
            if (!IsWaveltReady())
                return null;
            Texture2D texture = new Texture2D(textureSize.x, textureSize.y);
            texture.SetPixels(colorTable);
            texture.Apply();
            return texture;
        }

        void ThreadedWavelet(List<float> data)
        {
            Debug.Log("New wavelet thread started");
            // Allocated before the empty-data check, so an empty list still yields a texture whose
            // pixels keep the default Color of all zeros.
            colorTable = new Color[textureSize.x*textureSize.y];
            threadRunning = true;
            if (data.Count == 0)
            {
                threadRunning = false;
                return;
            }
            // Number of time columns computed. With 1000 samples, timeCount 256 and a texture
            // width of 512, this gives 256.
            int sampleSize = Mathf.Min(new int[]{data.Count,waveletParameters.timeCount,textureSize.x});
            float[,] results = new float[sampleSize, waveletParameters.frequencyCount];
            for (int freq = waveletParameters.frequencyCount - 1; freq >= 0; freq--)
            {
                float frequency = waveletParameters.GetFrequency(freq);
                if (frequency == 0)
                {
                    for (int t = 0; t < sampleSize; t++)
                        results[t, freq] = 0;
                    continue;
                }
                // The wavelet spans five periods at this frequency, measured in samples. With
                // sampling 50 and a frequency of 0.99, 250/0.99 rounds to 253 samples, while 9.89
                // gives 25.
                float waveletSize = Mathf.Round( waveletParameters.sampling * 5f / frequency);
                // This is zero when sampling·5/frequency is below 0.5, which would leave no
                // wavelet samples to convolve.
                if (waveletSize == 0)
                {
                    for (int t = 0; t < sampleSize; t++)
                        results[t, freq] = 0;
                    continue;
                }
                Vector2[] waveletSample = new Vector2[(int)waveletSize];
                //Create the wavelet
                for (int n = 0; n < waveletSize; n++)
                {
                    // m runs from -3 up to just under 3 across the wavelet, so the Gaussian
                    // envelope is centred mid-array.
                    float m = 6f * n / waveletSize-3;
                    // x holds the Gaussian-weighted cosine part and y the sine part; together they
                    // form the complex wavelet that is correlated with the data.
                    waveletSample[n] = new Vector2( (1f / Mathf.Sqrt(6.28318548f) * (Mathf.Exp(-m * m / 2f)) * (Mathf.Cos(5.23598766f * m))),1f/Mathf.Sqrt(6.28318548f) * (Mathf.Exp(-m * m / 2f)) * Mathf.Sin(5.23598766f * m));
                }
                //Apply the wavelet
                for (int t = 0; t < sampleSize; t++)
                {
                    // Start index placing the wavelet's centre at t's position scaled over the
                    // whole recording. With 1000 samples and sampleSize 256, t=255 centres it on
                    // index 1000, and t=0 starts it waveletSize/2 before index 0.
                    int n = Mathf.RoundToInt(data.Count * ((float)t / ((float)sampleSize - 1)) - (waveletSize / 2));

                    Vector2 result = Vector2.zero;
                    for (int wavelet = 0; wavelet < waveletSize; wavelet++)
                    {
                        int d;
                        // Out-of-range indices are mirrored: -5 reads index 5, and with 1000
                        // samples, 1003 reads 2·999−1003 = 995.
                        if (n < 0) d = -n;
                        else if (n >= data.Count) d = Mathf.FloorToInt(2 * (data.Count - 1) - n);
                        else d = n;

                        // A wavelet more than about twice the data length can mirror past the
                        // other end; those samples are skipped.
                        if (d >= 0 && d < data.Count)
                        {
                            result += new Vector2(data[d] * waveletSample[wavelet].x, data[d] * waveletSample[wavelet].y);
                        }
                        n++;
                    }

                    // Magnitude is normalised by the square root of the wavelet length, then
                    // log-compressed. It is zero when the correlation is zero and is never
                    // negative.
                    float power = 2f * Mathf.Log(result.magnitude / Mathf.Sqrt(waveletSize) + 1);

                    results[t, freq] = power;

                    // Fraction of cells done, since rows run from the top frequency index down. It
                    // reaches 1 at freq=0 and t=sampleSize−1.
                    progression = ((t) + (waveletParameters.frequencyCount - 1 - freq) * (sampleSize - 1f)) / ((waveletParameters.frequencyCount - 1f) * (sampleSize-1f));
                }
            }
            
            for (int x = 0; x < textureSize.x; x++)
            {
                for (int y = 0; y < textureSize.y; y++)
                {
                    float X = (float)x/(float)textureSize.x;
                    float Y = (float)y/(float)textureSize.y;
                    // Bilinear lookup: X1/Y1 are the lower grid cells, and X2/Y2 their neighbours
                    // clamped to the last index. With a texture height of 512 and 256 frequencies,
                    // y=1 maps to 0.5, so it blends rows 0 and 1 equally.
                    int X1 = Mathf.FloorToInt(sampleSize * X);
                    int Y1 = Mathf.FloorToInt(waveletParameters.frequencyCount * Y);
                    int X2 = Mathf.Clamp(X1 + 1, 0, sampleSize - 1);
                    int Y2 = Mathf.Clamp(Y1 + 1, 0, waveletParameters.frequencyCount - 1);
                    float tX = Mathf.InverseLerp(X1, X2, X*sampleSize);
                    float tY = Mathf.InverseLerp(Y1, Y2, Y*waveletParameters.frequencyCount);
                    float value = Mathf.Lerp(Mathf.Lerp(results[X1, Y1], results[X2, Y1], tX), Mathf.Lerp(results[X1, Y2], results[X2, Y2], tX), tY);

                    // Rows are written flipped. SetPixels starts at the bottom row, so frequency
                    // index 0, the highest frequency, ends up at the top. Powers below 0.006 are
                    // drawn white instead of taking a colour from the gradient.
                    colorTable[(textureSize.y - 1 - y) * textureSize.x + x] = value < 0.006f? Color.white : waveletColors.Evaluate(value);
                }
            }

            threadRunning = false;
        }


        /// <summary>
        /// Same pipeline as ThreadedWavelet, but with one result column per input sample. Each
        /// wavelet is centred directly on sample t, so the cost grows with data.Count rather than
        /// being capped by timeCount and the texture width.
        /// </summary>
        [Obsolete("Old method without optimization. Use void ThreadedWavelet(List<float> data) instead.")]
        void ThreadedWavelet_Old(List<float> data)
        {
            threadRunning = true;
            if (data.Count == 0)
            {
                threadRunning = false;
                return;
            }
            float[,] results = new float[data.Count, waveletParameters.frequencyCount];
            for (int freq = waveletParameters.frequencyCount - 1; freq >= 0; freq--)
            {
                float frequency = waveletParameters.GetFrequency(freq);
                if (frequency == 0)
                {
                    for (int t = 0; t < data.Count; t++)
                        results[t, freq] = 0;
                    continue;
                }
                float waveletSize = Mathf.Round( waveletParameters.sampling * 5f / frequency);
                if (waveletSize == 0)
                {
                    for (int t = 0; t < data.Count; t++)
                        results[t, freq] = 0;
                    continue;
                }
                Vector2[] waveletSample = new Vector2[(int)waveletSize];
                //Create the wavelet
                for (int n = 0; n < waveletSize; n++)
                {
                    float m = 6f * n / waveletSize-3;
                    waveletSample[n] = new Vector2( (1f / Mathf.Sqrt(6.28318548f) * (Mathf.Exp(-m * m / 2f)) * (Mathf.Cos(5.23598766f * m))),1f/Mathf.Sqrt(6.28318548f) * (Mathf.Exp(-m * m / 2f)) * Mathf.Sin(5.23598766f * m));
                }
                //Apply the wavelet
                for (int t = 0; t < data.Count; t++)
                {

                    int n = Mathf.RoundToInt(t - (waveletSize / 2));

                    Vector2 result = Vector2.zero;
                    for (int wavelet = 0; wavelet < waveletSize; wavelet++)
                    {
                        int d;
                        if (n < 0) d = -n;
                        else if (n >= data.Count) d = Mathf.FloorToInt(2 * (data.Count - 1) - n);
                        else d = n;

                        if (d >= 0 && d < data.Count)
                        {
                            result += new Vector2(data[d] * waveletSample[wavelet].x, data[d] * waveletSample[wavelet].y);
                        }
                        n++;
                    }

                    float power = 2f * Mathf.Log(result.magnitude / Mathf.Sqrt(waveletSize) + 1);

                    results[t, freq] = power;

                    progression = ((t) + (waveletParameters.frequencyCount - 1 - freq) * (data.Count - 1f)) / ((waveletParameters.frequencyCount - 1f) * (data.Count - 1f));
                }
            }
            
            for (int x = 0; x < textureSize.x; x++)
            {
                for (int y = 0; y < textureSize.y; y++)
                {
                    float X = (float)x/(float)textureSize.x;
                    float Y = (float)y/(float)textureSize.y;
                    int X1 = Mathf.FloorToInt(data.Count * X);
                    int Y1 = Mathf.FloorToInt(waveletParameters.frequencyCount * Y);
                    int X2 = Mathf.Clamp(X1 + 1, 0, data.Count - 1);
                    int Y2 = Mathf.Clamp(Y1 + 1, 0, waveletParameters.frequencyCount - 1);
                    float tX = Mathf.InverseLerp(X1, X2, X*data.Count);
                    float tY = Mathf.InverseLerp(Y1, Y2, Y*waveletParameters.frequencyCount);
                    float value = Mathf.Lerp(Mathf.Lerp(results[X1, Y1], results[X2, Y1], tX), Mathf.Lerp(results[X1, Y2], results[X2, Y2], tX), tY);

                    colorTable[(textureSize.y - 1 - y) * textureSize.x + x] = value < 0.006f? Color.white : waveletColors.Evaluate(value);
                }
            }

            threadRunning = false;
        }

        /// <summary>
        /// Clamped to the range 0 to 1 before it is reported to callback_progression.
        /// </summary>
        float GetProgression() { return Mathf.Clamp01(progression); }
    }
}
