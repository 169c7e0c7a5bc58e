/*
 * Rebuilds a Ladder's axis labels and grid bars. It destroys all existing children, then places
 * six fixed vertical ticks on a logarithmic scale and horizontalBarCount evenly spaced horizontal
 * ticks across spaceSize.
 */
using UnityEngine;
using UnityEngine.UI;

public class WaveletLadder : Ladder {
    protected override void Redraw() {
        // Integer labels widen the range to whole bounds: x=1.3 and width=2.5 give
        // Ceil(3.8)-Floor(1.3)=3, so the labels run from 1 to 4.
        float hybridSpaceWidth = onlyIntLadderValues
            ? Mathf.Ceil(spaceSize.x + spaceSize.width) - Mathf.Floor(spaceSize.x)
            : spaceSize.width;

        // Clear existing elements
        for (var _i = ladderVerticalContainer.childCount - 1; _i >= 0; _i--) {
            // Children are removed back to front because DestroyImmediate detaches each one at
            // once, which would shift the indices of the rest.
            DestroyImmediate(ladderVerticalContainer.GetChild(_i).gameObject);
        }

        for (var _i = ladderHorizontalContainer.childCount - 1; _i >= 0; _i--) {
            DestroyImmediate(ladderHorizontalContainer.GetChild(_i).gameObject);
        }

        for (var _i = barContainer.childCount - 1; _i >= 0; _i--) {
            DestroyImmediate(barContainer.GetChild(_i).gameObject);
        }

        float[] verticalWaveletScaleValues = { 0.25f, 0.5f, 1f, 2f, 4f, 8f };
        for (var i = 0; i < verticalWaveletScaleValues.Length; i++) {
            // Maps a scale value to a 0..1 anchor: 1 gives 0.5*log10(1+0.9/0.0989) ≈ 0.502, 0.25
            // gives ≈ 0.200 and 8 gives ≈ 0.954.
            float limitedWaveletScale =
                0.5f * Mathf.Log(1f + (verticalWaveletScaleValues[i] - 0.1f) / 0.0989f,
                    10f);
            // NaN appears only for a negative log argument, that is a value below about 0.0011.
            // Such a tick is pinned to the bottom edge.
            if (float.IsNaN(limitedWaveletScale)) {
                limitedWaveletScale = 0f;
            }

            RectTransform ladderElement_Instance =
                Instantiate(verticalLadderElement, ladderVerticalContainer);
            RectTransform barElement_Instance = Instantiate(verticalBarElement, barContainer);

            ladderElement_Instance.anchorMin = barElement_Instance.anchorMin =
                new Vector2(0f, limitedWaveletScale);
            ladderElement_Instance.anchorMax = barElement_Instance.anchorMax =
                new Vector2(1f, limitedWaveletScale);

            Text labelText = ladderElement_Instance.Find("Text")?.GetComponent<Text>();
            if (labelText) {
                labelText.text = verticalWaveletScaleValues[i].ToString();
            }
        }

        for (var i = 0; i < horizontalBarCount; i++) {
            // t runs from 0 to 1 inclusive: 4 bars give 0, 1/3, 2/3 and 1.
            float t = i / (horizontalBarCount - 1f);

            RectTransform ladderElement_Instance =
                Instantiate(horizontalLadderElement, ladderHorizontalContainer);
            RectTransform barElement_Instance = Instantiate(horizontalBarElement, barContainer);
            ladderElement_Instance.anchorMin = barElement_Instance.anchorMin = new Vector2(t, 0f);
            ladderElement_Instance.anchorMax = barElement_Instance.anchorMax = new Vector2(t, 1f);

            float horizontalCenterPosition =
                onlyIntLadderValues ? Mathf.Floor(spaceSize.x) : spaceSize.x;
            Text labelText = ladderElement_Instance.Find("Text")?.GetComponent<Text>();
            if (labelText) {
                // Labels interpolate across the range. With x=1.3 and width=2.5, 4 bars read 1, 2,
                // 3, 4 as whole numbers, or 1.30 to 3.80 in steps of about 0.83 with F2.
                labelText.text = Mathf.Lerp(horizontalCenterPosition,
                    horizontalCenterPosition + hybridSpaceWidth, t).ToString(
                    onlyIntLadderValues ? "F0" : "F2");
            }
        }

        if (triggerRedraw) {
            triggerRedraw = false;
        }
    }
}
