// The balance analyses' bench (scene 2) and the calculations it and the recorder call.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using LorreNix.MathFunctions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Example.Scenes;

namespace Tests
{
    /// <summary>
    /// Each test builds the analysis scene afresh in the constructor and drives it frame by frame
    /// with fixed 0.02 s steps, reading the bench's results through the static AnalysisBench and
    /// its ladders.
    /// </summary>
    public class AnalysisTests : Host
    {
        public AnalysisTests()
        {
            // The registry of calculation threads is static, so it is emptied first; otherwise
            // workers left from an earlier test would count towards the thread count asserted when
            // quitting.
            CalculationThread.calculationThreads.Clear();
            RegisterBehindLicence();
            Engine.LoadScene(AnalysisIndex);
            // Two frames are stepped before any test reads the bench, so the axes asserted at the
            // start of the first test are already in place.
            Engine.Step(2, 0.02f);
        }

        /// <summary>Runs fixed-step frames while the workers compute, until done or ms of real time.</summary>
        static bool Until(Func<bool> done, int ms = 20000)
        {
            var clock = Stopwatch.StartNew();
            // done() is checked before stepping, so a condition that already holds returns true
            // without running a frame.
            while (!done())
            {
                if (clock.ElapsedMilliseconds > ms) return false;
                Engine.Step(1, 0.02f);
                // The short sleep gives the worker threads real time between frames, since the
                // frames themselves take almost none.
                Thread.Sleep(2);
            }
            return true;
        }

        static void Key(KeyCode key)
        {
            Input.Tap(key);
            // One frame after the tap lets the bench's per-frame code see the key before the test
            // asserts on its effect.
            Engine.Step(1, 0.02f);
        }

        /// <summary>
        /// Reads the private instance field "ellipse" of AnalysisTest from the bench through
        /// reflection; it is null until the confidence ellipse has been computed and again after
        /// Backspace clears the bench.
        /// </summary>
        static MathUtilities.Ellipse BenchEllipse =>
            (MathUtilities.Ellipse)typeof(AnalysisTest).GetField("ellipse", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AnalysisBench);

        /// <summary>Holds A and moves the mouse: a 1 Hz sway leaning forward to the right, with a slow anteroposterior drift.</summary>
        static void DrawSway(int frames)
        {
            Input.Press(KeyCode.A);
            for (int i = 0; i < frames; i++)
            {
                float t = i * 0.02f;
                // x swings 192 px either side of 960 and y 32.4 px in phase, so on a 0.1 by 0.03
                // normalized swing the lean is atan(0.3), about 17°; at t = 0.25 s the mouse is at
                // 1152 px, which records as x = 0.6.
                Input.mousePosition = new Vector3(960 + 192 * Mathf.Sin(2 * Mathf.PI * t), 540 + 32.4f * Mathf.Sin(2 * Mathf.PI * t) + 21.6f * Mathf.Sin(0.5f * Mathf.PI * t + 0.3f), 0);
                Engine.Step(1, 0.02f);
            }
            Input.Release(KeyCode.A);
            // The frame after the release lets the recorder stop before the caller presses Return
            // or another key.
            Engine.Step(1, 0.02f);
        }

        [Fact]
        public void ReturnRunsEveryAnalysisOnTheDrawnTraceAndBackspaceClears()
        {
            // Axes drawn at start: 5 lines each way on the trace, the wavelet's log frequency scale.
            Assert.Equal(5, AnalysisTraceLadder.ladderVerticalContainer.childCount);
            Assert.Equal(5, AnalysisTraceLadder.ladderHorizontalContainer.childCount);
            // The bar container holds 10 children while each ladder holds 5 lines.
            Assert.Equal(10, AnalysisTraceLadder.barContainer.childCount);
            Assert.Equal("0.50", AnalysisTraceLadder.ladderHorizontalContainer.GetChild(2).GetComponentInChildren<Text>().text);
            Transform scale = AnalysisWaveletLadder.ladderVerticalContainer;
            Assert.Equal(new[] { "0.25", "0.5", "1", "2", "4", "8" }, Enumerable.Range(0, scale.childCount).Select(i => scale.GetChild(i).GetComponentInChildren<Text>().text));
            // Child 2 is the "1" label, so its lower anchor places 1 Hz at half the wavelet's
            // height.
            Assert.Equal(0.5f, ((RectTransform)scale.GetChild(2)).anchorMin.y, 2);   // 1 Hz mid-height

            DrawSway(200);   // the 8 steps at the sway's turns move the mouse under a pixel: no point
            // 200 frames less the 8 that add no point leave 192 samples, and the drawn trace holds
            // the same count.
            Assert.Equal(192, AnalysisBench.data.Count);
            Assert.Equal(192, AnalysisBench.trace.Points.Length);
            Assert.Equal(0.6f, AnalysisBench.data.Max(p => p.x), 2);

            Key(KeyCode.Return);
            // Return starts every analysis at once; the wait holds until all six results (ellipse,
            // polar texture, both spectra, both wavelets) are present, for at most 20 s.
            Assert.True(Until(() => BenchEllipse != null && AnalysisBench.polar.texture != null && AnalysisBench.fourierMLRawImage.texture != null
                && AnalysisBench.fourierAPRawImage.texture != null && AnalysisBench.waveletAP.texture != null && AnalysisBench.waveletML.texture != null));

            // Ellipse: long along the sway, which leans about 17° up to the right.
            Assert.Equal(0.5f, BenchEllipse.Center.x, 2);
            Assert.InRange(BenchEllipse.Rotation * Mathf.Rad2Deg, 10f, 20f);
            // The minor axis under a third of the major shows the ellipse follows the sway rather
            // than the slower anteroposterior drift.
            Assert.True(BenchEllipse.B < BenchEllipse.A / 3);
            // Spectrum: 96 bins over 192 samples holding 4 sways, the peak at bin 4.
            Vector2[] spectrum = AnalysisBench.fourierMLLineRenderer.Points;
            Assert.Equal(96, spectrum.Length);
            // 192 frames of 0.02 s span 3.84 s, about four cycles of the 1 Hz sway, so the peak is
            // bin 4; x runs from 0 to 1 over bins 0 to 95, hence 4/95.
            Assert.Equal(4f / 95, spectrum.OrderByDescending(p => p.y).First().x, 4);
            Assert.Equal(1024, AnalysisBench.fourierMLRawImage.texture.height);
            Assert.Equal(1024, AnalysisBench.waveletML.texture.width);
            // Once the mediolateral work has finished its progress image reads 0.
            Assert.Equal(0f, AnalysisBench.progressionML.fillAmount);
            // Polar: each column coloured by the direction from the centre of gravity, up to its distance.
            Texture2D polar = (Texture2D)AnalysisBench.polar.texture;
            Assert.Equal(1024, polar.width);
            Assert.NotEqual(Color.white, polar.GetPixel(300, 0));
            // At column 300 the bottom row is coloured and the top row is left white, so the
            // colour stops short of the full height there.
            Assert.Equal(Color.white, polar.GetPixel(300, 1023));
            // Strategy and centre-of-gravity markers: whole lines of six, cloned from the templates.
            Assert.Equal(0, AnalysisBench.containerStrategy.childCount % 6);
            Assert.NotEqual(0, AnalysisBench.containerCoG.childCount);
            Assert.Equal(0, AnalysisBench.containerCoG.childCount % 6);
            // Every strategy marker is anchored inside the panel's 0 to 1 width.
            Assert.All(AnalysisBench.containerStrategy.Cast<Transform>(), m => Assert.InRange(((RectTransform)m).anchorMin.x, 0f, 1f));

            Key(KeyCode.Backspace);
            Assert.Empty(AnalysisBench.data);
            Assert.Null(BenchEllipse);
            Assert.Null(AnalysisBench.polar.texture);
            // After Backspace the anteroposterior progress image is back at 1, alongside the
            // emptied data, ellipse and polar texture.
            Assert.Equal(1f, AnalysisBench.progressionAP.fillAmount);
        }

        [Fact]
        public void HoldingAWithTheMouseStillRecordsOnePoint()
        {
            Input.mousePosition = new Vector3(960, 540, 0);
            Input.Press(KeyCode.A);
            // Ten frames at a fixed mouse position yield a single point; moving 192 px to the
            // right and holding yields exactly one more at x = 0.6.
            Engine.Step(10, 0.02f);
            Input.mousePosition = new Vector3(1152, 540, 0);
            Engine.Step(10, 0.02f);
            Input.Release(KeyCode.A);
            Engine.Step(1, 0.02f);
            Assert.Equal(new[] { new Vector2(0.5f, 0.5f), new Vector2(0.6f, 0.5f) }, AnalysisBench.data);
        }

        [Fact]
        public void EachCallbackFiresOnceAlsoWhenTheWorkerEndsAtOnce()
        {
            var counts = new Dictionary<string, int>();
            // Counts are keyed by name plus try index, so a callback firing twice shows as a count
            // of 2 and one that never fires leaves its key out.
            Action<string> fired = name => counts[name] = counts.TryGetValue(name, out int n) ? n + 1 : 1;
            var none = new List<Vector2>();
            var one = new List<Vector2> { new Vector2(0.5f, 0.5f) };
            // An empty input ends the worker at once, often before the caller has started waiting: ten tries each.
            for (int i = 0; i < 10; i++)
            {
                // The index suffix keeps each try's keys apart across the ten rounds.
                string n = " " + i;
                ConfidenceEllipse.StartCalculation(AnalysisBench, none, e => fired("ellipse none" + n));
                Polar.StartCalculation(AnalysisBench, none, new Vector2Int(8, 8), AnalysisBench.polarColors, t => fired("polar none" + n));
                // The wavelet's second callback is left out of the count, so each empty round adds
                // four keys from the first four calls and one more from the Fourier array
                // callback.
                Wavelet.StartCalculation(AnalysisBench, new List<float>(), new Vector2Int(8, 8), AnalysisBench.waveletColors, t => fired("wavelet none" + n), f => { });
                Fourier.StartCalculation(AnalysisBench, new List<float>(), 8, AnalysisBench.waveletColors, t => fired("fourier texture none" + n), a => fired("fourier array none" + n));
            }
            ConfidenceEllipse.StartCalculation(AnalysisBench, one, e => fired("ellipse one"));
            Polar.StartCalculation(AnalysisBench, one, new Vector2Int(8, 8), AnalysisBench.polarColors, t => fired("polar one"));
            Wavelet.StartCalculation(AnalysisBench, new List<float> { 1 }, new Vector2Int(8, 8), AnalysisBench.waveletColors, t => fired("wavelet one"), f => { });
            // This Fourier overload takes only the samples and a callback, and a single sample
            // gives an empty spectrum.
            Fourier.StartCalculation(new List<float> { 1 }, a => { Assert.Empty(a); fired("fourier direct one"); });

            // 10 rounds of 5 callbacks plus the 4 one-point callbacks make 54 keys; the wait is
            // capped at 5 s.
            Until(() => counts.Count == 54, 5000);
            // Ten further frames give a late duplicate the chance to arrive before the counts are
            // checked.
            Engine.Step(10, 0.02f);
            Assert.Equal(54, counts.Count);
            Assert.All(counts.Values, n => Assert.Equal(1, n));
        }

        [Fact]
        public void EllipseOfAKnownCovarianceHasTheNinetyPercentAxes()
        {
            // Points evenly around an ellipse of semi-axes 0.2 and 0.02 tilted 10°: variances 0.02 and 0.0002.
            float tilt = 10 * Mathf.Deg2Rad;
            var data = Enumerable.Range(0, 360).Select(i =>
            {
                // Over a full turn cos² and sin² average 1/2, which gives the variances 0.2²/2 and
                // 0.02²/2 before the tilt rotates them.
                float a = 0.2f * Mathf.Cos(i * Mathf.Deg2Rad), b = 0.02f * Mathf.Sin(i * Mathf.Deg2Rad);
                return new Vector2(0.5f + a * Mathf.Cos(tilt) - b * Mathf.Sin(tilt), 0.5f + a * Mathf.Sin(tilt) + b * Mathf.Cos(tilt));
            }).ToList();
            MathUtilities.Ellipse ellipse = null;
            ConfidenceEllipse.StartCalculation(AnalysisBench, data, e => ellipse = e);
            Assert.True(Until(() => ellipse != null, 5000));
            // 4.6 is close to the 90% chi-square quantile for two degrees of freedom, which scales
            // each variance to a squared semi-axis.
            Assert.InRange(ellipse.A, 0.302f, 0.305f);   // √(4.6 · 0.02)
            Assert.InRange(ellipse.B, 0.0295f, 0.031f);  // √(4.6 · 0.0002)
            Assert.InRange(ellipse.Rotation * Mathf.Rad2Deg, 9.5f, 10.1f);   // the regression line leans a little less than the axis
            Assert.Equal(0.5f, ellipse.Center.x, 4);
        }

        [Fact]
        public void QuittingAbortsEveryRunningCalculation()
        {
            DrawSway(300);
            // E and O each start further analyses on the recorded 300-frame sway, so at least
            // three workers are registered when the quit comes.
            Key(KeyCode.E);
            Key(KeyCode.O);
            Assert.True(CalculationThread.calculationThreads.Count >= 3);
            Application.Quit();
            Engine.Step(1, 0.02f);
            Assert.False(Engine.Running);
            // One frame after Application.Quit the engine has stopped, the registry is empty and
            // no exception line was logged by an interrupted worker.
            Assert.Empty(CalculationThread.calculationThreads);
            Assert.DoesNotContain(Log, l => l.StartsWith("Exception"));
        }
    }
}
