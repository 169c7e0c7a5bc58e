/*
 * Drives the balance-analysis views from the keyboard. Holding A records the mouse as a trace of
 * points normalised to a 1920 by 1080 screen. E, O, P, F, S and G start the ellipse, wavelet,
 * polar, Fourier, strategy and centre-of-gravity calculations, and Return starts all of them in
 * the same step. Results come back through callbacks that set the ellipse field, textures and line
 * points. Backspace clears the trace and results, and the editor gizmos draw the trace and
 * ellipse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using LorreNix.MathFunctions;
using Random = UnityEngine.Random;

public class AnalysisTest : MonoBehaviour
{
    /// <summary>
    /// Recorded trace in normalised screen units, shared by every calculation below; x feeds the ML
    /// views and y feeds the AP views.
    /// </summary>
    public List<Vector2> data = new List<Vector2>();

    public RawImage waveletAP;
    public RawImage waveletML;
    public RawImage polar;

    public Image progressionAP;
    public Image progressionML;

    /// <summary>
    /// Set by the confidence-ellipse callback and cleared by Backspace; while it is null no ellipse
    /// gizmo is drawn.
    /// </summary>
    private MathUtilities.Ellipse ellipse;
        
    public Gradient waveletColors;

    public Gradient polarColors;
        
    public UILineRenderer fourierAPLineRenderer;
        
    public UILineRenderer fourierMLLineRenderer;

    public RawImage fourierAPRawImage;
        
    public RawImage fourierMLRawImage;

    public UILineRenderer trace;

    public RectTransform containerStrategy;
    public List<RectTransform> templatesStrategy;

    public RectTransform containerCoG;
    public List<RectTransform> templatesCoG;

    // Start is called before the first frame update
    void Start()
    {
        // Initialisiere den Zufallsgenerator neu, um bei jedem Programmstart
        // eine andere Zufallszahlenfolge zu erzeugen
        Random.InitState(System.DateTime.Now.Millisecond);
    }


    // Update is called once per frame
    void FixedUpdate()

    {
        // Read once so that a single Return press triggers every view in this step.
        bool returnPressed = Input.GetKeyDown(KeyCode.Return);
        
        bool aIsHold = Input.GetKey(KeyCode.A);

        if (aIsHold)
        {
            if (data.Count == 0 || Vector3.Distance(Input.mousePosition, Vector2.Scale(data[data.Count - 1], new Vector2(1920, 1080))) > 1)
            {
                // Divides by a fixed 1920 by 1080, so a mouse at (960, 540) is stored as (0.5,
                // 0.5).
                data.Add(new Vector2(Input.mousePosition.x / 1920, Input.mousePosition.y / 1080));
            }
        }

        if (Input.GetKeyDown(KeyCode.E) || returnPressed)
        {
            ConfidenceEllipse.StartCalculation(this, data, (MathUtilities.Ellipse output) => ellipse = output);
        }

        if (Input.GetKeyDown(KeyCode.Backspace))
        {
            data.Clear();
            ellipse = null;

            waveletAP.texture = null;
            waveletML.texture = null;
            polar.texture = null;

            // A full fill shows reset progress; the wavelet callbacks below display 1 minus the
            // reported progress.
            progressionAP.fillAmount = 1;
            progressionML.fillAmount = 1;
        }

        if (Input.GetKeyDown(KeyCode.O) || returnPressed)
        {
            // AP and ML signals each get their own 1024 by 1024 wavelet image and progress bar; a
            // reported progress of 0.25 gives a fill of 0.75.
            Wavelet.StartCalculation(
                this, data.Select(x => x.y).ToList(), new Vector2Int(1024, 1024), waveletColors,
                (Texture2D tex) => waveletAP.texture = tex,
                (float f) => progressionAP.fillAmount = 1 - f);

            Wavelet.StartCalculation(
                this, data.Select(x => x.x).ToList(), new Vector2Int(1024, 1024), waveletColors,
                (Texture2D tex) => waveletML.texture = tex,
                (float f) => progressionML.fillAmount = 1 - f);
        }

        if (Input.GetKeyDown(KeyCode.P) || returnPressed)
        {
            Polar.StartCalculation(this,data, new Vector2Int(1024, 1024), polarColors,
                (Texture2D tex) => polar.texture = tex);
        }

        if (Input.GetKeyDown(KeyCode.F) || returnPressed)
        {
            Fourier.StartCalculation(
                this, data.Select(x => x.y).ToList(), 1024, waveletColors,
                (Texture2D tex) => fourierAPRawImage.texture = tex,
                (System.Numerics.Complex[] array) =>
                {
                    // Each spectrum is scaled by its largest magnitude and spread over x from 0 to
                    // 1, so with 5 values index 2 lands at x 0.5. Index 0 is skipped and stays at
                    // (0, 0).
                    var max = Mathf.Max(array.Select(x => (float) x.Magnitude).ToArray());
                    var points = new Vector2[array.Length];
                    for (int j = 1; j < array.Length; j ++)
                    {
                        points[j] = new Vector2((float) j / (array.Length - 1), (float) array[j].Magnitude / max);
                    }

                    fourierAPLineRenderer.Points = points;
                });

            Fourier.StartCalculation(
                this, data.Select(x => x.x).ToList(), 1024, waveletColors,
                (Texture2D tex) => fourierMLRawImage.texture = tex,
                (System.Numerics.Complex[] array) =>
                {
                    var max = Mathf.Max(array.Select(x => (float) x.Magnitude).ToArray());
                    var points = new Vector2[array.Length];
                    for (int j = 1; j < array.Length; j ++)
                    {
                        points[j] = new Vector2((float) j / (array.Length - 1), (float) array[j].Magnitude / max);
                    }

                    fourierMLLineRenderer.Points = points;
                });
        }

        // While A is held the line is refreshed every step, so the drawn trace follows the mouse.
        if (Input.GetKeyDown(KeyCode.T) || returnPressed || aIsHold)
        {
            trace.Points = data.ToArray();
        }

        if (Input.GetKeyDown(KeyCode.S) || returnPressed)
        {
            List<Vector2> dataStrategy = new List<Vector2>();
            List<Vector2> benchmarkStrategy = new List<Vector2>();
            List<float> colorStrategy = new List<float>();

            // With integer arguments the upper bound is excluded, so 1 to 3 types give 6, 12 or 18
            // random points.
            int existingTypes = Random.Range(1, 4);

            for (int c = 0; c < existingTypes*6; c++)
            {
                // Data points fall in the lower-left quarter and benchmarks in the upper-right
                // quarter, and each pair gets a random value from 0 to 1.
                dataStrategy.Add(new Vector2(Random.value/2, Random.value/2));
                benchmarkStrategy.Add(new Vector2(0.5f + Random.value/2, 0.5f + Random.value/2));
                colorStrategy.Add(Random.value);
            }

            StrategyAnalysis.StartCalculation(dataStrategy, benchmarkStrategy, colorStrategy, 
                containerStrategy, templatesStrategy);
        }

        if (Input.GetKeyDown(KeyCode.G) || returnPressed)
        {
            List<Vector2> dataCoG = new List<Vector2>();

            int existingTypes = Random.Range(1, 4);

            for (int c = 0; c < existingTypes*6; c++)
            {
                // Averaging four uniform samples per axis keeps points within 0 to 1 but clusters
                // them near 0.5.
                dataCoG.Add( 0.25f * (new Vector2(Random.value, Random.value) + new Vector2(Random.value, Random.value) + new Vector2(Random.value, Random.value)+ new Vector2(Random.value, Random.value)) );
            }

            CenterOfGravity.StartCalculation(dataCoG, containerCoG, templatesCoG);
        }
    }

    private void OnApplicationQuit()
    {
        CalculationThread.AbortAll();
    }

    /// <summary>
    /// Draws in the data's normalised units, so the whole trace fits within one world unit in the
    /// scene view.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.magenta;
        
        for (int i = 1; i < data.Count; i++)
        {
            Gizmos.DrawLine(new Vector3(data[i - 1].x, data[i - 1].y, 0), new Vector3(data[i].x, data[i].y, 0));
        }
        
        Gizmos.color = Color.red;
        if (ellipse != null)
        {
            // Steps of 3.6 degrees give 100 segments around the ellipse.
            const float stepSize = 3.6f;
            
            for (float a = 0; a < 360; a += stepSize)
            {
                Gizmos.DrawLine(ellipse.GetCoordinatesFromAngle(a * Mathf.Deg2Rad), ellipse.GetCoordinatesFromAngle((a + stepSize) * Mathf.Deg2Rad));
            }
        }
    }
}
