// Scene 2: the balance analyses' test bench. AnalysisTest (A + mouse draws a trace; E ellipse,
// O wavelets, P polar, F Fourier, S strategy, G centres of gravity, Return all, T redraw,
// Backspace clear) with its views on a canvas: the AP and ML wavelet images and their progress
// bars, the polar image, the Fourier spectra (lines and textures), the trace line, the strategy
// and centre-of-gravity containers with their six marker templates each; a Ladder on the trace
// area and a WaveletLadder on the wavelet images, drawn from their line and bar templates.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Example
{
    public static partial class Scenes
    {
        public static AnalysisTest AnalysisBench;
        public static Ladder AnalysisTraceLadder;
        public static WaveletLadder AnalysisWaveletLadder;

        static partial void AnalysisObjects()
        {
            Transform canvas = Add<Canvas>("Canvas").transform;
            // Templates sit under an inactive holder; their clones are active in their containers.
            Transform templates = Obj("Templates", canvas, false).transform;

            AnalysisBench = Add<AnalysisTest>("AnalysisTest");
            AnalysisBench.waveletAP = Add<RawImage>("Wavelet AP", canvas);
            AnalysisBench.waveletML = Add<RawImage>("Wavelet ML", canvas);
            AnalysisBench.polar = Add<RawImage>("Polar", canvas);
            AnalysisBench.progressionAP = Add<Image>("Progression AP", AnalysisBench.waveletAP.transform);
            AnalysisBench.progressionML = Add<Image>("Progression ML", AnalysisBench.waveletML.transform);
            AnalysisBench.progressionAP.fillAmount = AnalysisBench.progressionML.fillAmount = 1;
            AnalysisBench.fourierAPLineRenderer = Add<UILineRenderer>("Fourier AP line", canvas);
            AnalysisBench.fourierMLLineRenderer = Add<UILineRenderer>("Fourier ML line", canvas);
            AnalysisBench.fourierAPRawImage = Add<RawImage>("Fourier AP", canvas);
            AnalysisBench.fourierMLRawImage = Add<RawImage>("Fourier ML", canvas);
            AnalysisBench.trace = Add<UILineRenderer>("Trace", canvas);

            // Wavelet power from white (none) through blue to red; polar directions around the hue circle.
            AnalysisBench.waveletColors = new Gradient();
            AnalysisBench.waveletColors.SetKeys(
                new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(new Color(0, 0, 1), 0.3f), new GradientColorKey(Color.red, 1f) },
                new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
            AnalysisBench.polarColors = new Gradient();
            AnalysisBench.polarColors.SetKeys(
                new[] { new GradientColorKey(Color.red, 0f), new GradientColorKey(new Color(1, 1, 0), 1 / 6f), new GradientColorKey(Color.green, 2 / 6f),
                    new GradientColorKey(Color.cyan, 3 / 6f), new GradientColorKey(new Color(0, 0, 1), 4 / 6f), new GradientColorKey(Color.magenta, 5 / 6f), new GradientColorKey(Color.red, 1f) },
                new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });

            AnalysisBench.containerStrategy = Add<RectTransform>("Strategy", canvas);
            AnalysisBench.containerCoG = Add<RectTransform>("Centres of gravity", canvas);
            AnalysisBench.templatesStrategy = new List<RectTransform>();
            AnalysisBench.templatesCoG = new List<RectTransform>();
            Color[] lines = { Color.red, new Color(1, 1, 0), Color.green, Color.cyan, new Color(0, 0, 1), Color.magenta };
            for (int i = 0; i < 6; i++)
            {
                Image strategy = Add<Image>("Strategy marker " + (i + 1), templates);
                strategy.color = lines[i];
                AnalysisBench.templatesStrategy.Add(strategy.rectTransform);
                Image cog = Add<Image>("CoG marker " + (i + 1), templates);
                cog.color = lines[i];
                AnalysisBench.templatesCoG.Add(cog.rectTransform);
            }

            AnalysisTraceLadder = LadderOn<Ladder>("Trace ladder", AnalysisBench.trace.transform, templates, new Rect(0, 0, 1, 1));
            AnalysisWaveletLadder = LadderOn<WaveletLadder>("Wavelet ladder", AnalysisBench.waveletAP.transform, templates, new Rect(0, 0, 1, 1));
        }

        /// <summary>A ladder with its containers under the graph and its four templates (lines carry a Text).</summary>
        static T LadderOn<T>(string name, Transform graph, Transform templates, Rect space) where T : Ladder
        {
            T ladder = Add<T>(name, graph);
            ladder.spaceSize = space;
            ladder.verticalBarCount = ladder.horizontalBarCount = 5;
            ladder.ladderVerticalContainer = Add<RectTransform>("Vertical ladder", ladder.transform);
            ladder.ladderHorizontalContainer = Add<RectTransform>("Horizontal ladder", ladder.transform);
            ladder.barContainer = Add<RectTransform>("Bars", ladder.transform);
            ladder.verticalLadderElement = Add<RectTransform>(name + " vertical line", templates);
            Label("Text", ladder.verticalLadderElement);
            ladder.horizontalLadderElement = Add<RectTransform>(name + " horizontal line", templates);
            Label("Text", ladder.horizontalLadderElement);
            ladder.verticalBarElement = Add<Image>(name + " vertical bar", templates).rectTransform;
            ladder.horizontalBarElement = Add<Image>(name + " horizontal bar", templates).rectTransform;
            return ladder;
        }
    }
}
