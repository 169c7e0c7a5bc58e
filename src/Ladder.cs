/*
 * Builds labelled chart axes in the UI. Redraw destroys every child of the three containers, then
 * instantiates evenly spaced line and bar prefabs and anchors each as a stretched strip at
 * fraction t of its parent. It labels the y lines and x lines with values interpolated over
 * spaceSize. Because the component runs in edit mode, Start draws once and Update redraws whenever
 * triggerRedraw is set, which Redraw then clears.
 */
using System.Runtime.InteropServices.WindowsRuntime;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Knows how to create a ladder (with bars)
/// </summary>
[ExecuteInEditMode]
public class Ladder : MonoBehaviour
{
    /// <summary>
    /// The prefab that represents vertical lines of the ladder
    /// </summary>
    public RectTransform verticalLadderElement;
    /// <summary>
    /// The prefab that represents horizontal lines of the ladder
    /// </summary>
    public RectTransform horizontalLadderElement;
    /// <summary>
    /// The bars that indicate the exact position of the ladder
    /// </summary>
    public RectTransform verticalBarElement;
    /// <summary>
    /// The bars that indicate the exact position of the ladder
    /// </summary>
    public RectTransform horizontalBarElement;

    /// <summary>
    /// The parent object for the vertical ladder
    /// </summary>
    public Transform ladderVerticalContainer;
    /// <summary>
    /// The parent object for the horizontal ladder
    /// </summary>
    public Transform ladderHorizontalContainer;
    /// <summary>
    /// The parent object for bars
    /// </summary>
    public Transform barContainer;

    /// <summary>
    /// Number of bars/lines on the y-axis
    /// </summary>
    public int verticalBarCount = 8;
    /// <summary>
    /// Number of bars/lines on the x-axis
    /// </summary>
    public int horizontalBarCount = 8;

    /// <summary>
    /// Specifies the total space indicated by the ladder and the position of the (0,0) point.
    /// </summary>
    public Rect spaceSize;

    /// <summary>
    /// Flag that determines if only integer values should be used
    /// </summary>
    public bool onlyIntLadderValues;

    /// <summary>
    /// Triggering this variable will redraw the ladder on the next update
    /// </summary>
    public bool triggerRedraw = true;

    void Start()
    {
        Redraw();
    }

    void Update()
    {
        // Checked on each update, in edit mode as well, so setting the flag in the inspector
        // rebuilds the axes.
        if (triggerRedraw)
            Redraw();
    }

    /// <summary>
    /// Performs the actual drawing of the ladder
    /// </summary>
    protected virtual void Redraw()
    {
        //delete all instances of ladder and bars
        for (int i = ladderVerticalContainer.childCount - 1; i >= 0; i--)
        {
            // Children are removed from the last index down so that each removal leaves the
            // remaining indices unchanged. DestroyImmediate is used because Destroy cannot be used
            // in edit mode.
            DestroyImmediate(ladderVerticalContainer.GetChild(i).gameObject);
        }

        for (int i = ladderHorizontalContainer.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(ladderHorizontalContainer.GetChild(i).gameObject);
        }
        for (int i = barContainer.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(barContainer.GetChild(i).gameObject);
        }

        //calculate the size of the individual space sizes
        var spaceSizeX = onlyIntLadderValues ? Mathf.Ceil(spaceSize.x + spaceSize.width) - Mathf.Floor(spaceSize.x) : spaceSize.width;
        // In integer mode the span widens to whole numbers: x = -0.3 with width 2.5 gives
        // Ceil(2.2) - Floor(-0.3) = 3 - (-1) = 4, so labels run from -1 to 3. Otherwise the width
        // or height is used as it is.
        var spaceSizeY = onlyIntLadderValues ? Mathf.Ceil(spaceSize.y + spaceSize.height) - Mathf.Floor(spaceSize.y) : spaceSize.height;

        //create instances of the ladder and bars
        for (int i = 0; i < verticalBarCount; i++)
        {
            var t = (float) i / (verticalBarCount - 1);

            //instantiate the ladder
            RectTransform ladder = Instantiate(verticalLadderElement, ladderVerticalContainer);
            //instantiate the bar
            RectTransform bar = Instantiate(verticalBarElement, barContainer);

            // Equal y anchors with x spanning 0 to 1 make each element a horizontal strip across
            // the parent at height t, marking a y value.
            ladder.anchorMax = new Vector2(1f, t);
            bar.anchorMax = new Vector2(1f, t);

            ladder.anchorMin = new Vector2(0f, t);
            bar.anchorMin = new Vector2(0f, t);
            
            //set the value
            var baseValueY = onlyIntLadderValues ? Mathf.Floor(spaceSize.y) : spaceSize.y;
            // The label is optional, and a prefab without a child named Text gets no value.
            Text text = ladder.Find("Text")?.GetComponent<Text>();
            // F0 prints whole numbers in integer mode and F2 prints two decimals otherwise; with
            // base -1, span 4 and t 0.5 the label reads 1.
            if (text)
                text.text = Mathf.Lerp(baseValueY, baseValueY + spaceSizeY, t).ToString(onlyIntLadderValues ? "F0" : "F2");
        }

        for (int i = 0; i < horizontalBarCount; i++)
        {
            var t = (float) i / (horizontalBarCount - 1);

            RectTransform ladder = Instantiate(horizontalLadderElement, ladderHorizontalContainer);
            RectTransform bar = Instantiate(horizontalBarElement, barContainer);

            // Here x carries t, so each element is a vertical strip at width fraction t, marking
            // an x value.
            ladder.anchorMax = new Vector2(t, 1f);
            bar.anchorMax = new Vector2(t, 1f);

            ladder.anchorMin = new Vector2(t, 0f);
            bar.anchorMin = new Vector2(t, 0f);

            // The same base rule applies as for y: the floor of the origin in integer mode, the
            // raw origin otherwise.
            var baseValueX = onlyIntLadderValues ? Mathf.Floor(spaceSize.x) : spaceSize.x;
            Text text = ladder.Find("Text")?.GetComponent<Text>();
            if (text)
                text.text = Mathf.Lerp(baseValueX, baseValueX + spaceSizeX, t).ToString(onlyIntLadderValues ? "F0" : "F2");
            
        }

        //reset trigger
        triggerRedraw = false;
    }
}
