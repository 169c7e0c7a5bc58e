/*
 * Reconfigures a slider from settings and clamps its current value into the new range, so 50
 * becomes 8 for 0.5–8, or replaces the value with the default when asked.
 */
using UnityEngine;
using LorreNix.Parameters;

public static class Utilities
{
    public static void ApplySettings(this SliderBlock that, SliderSettings settings, bool applyDefault = false)
    {
        float value = that.GetValue();

        that.SetMinValue(settings.Min);
        that.SetMaxValue(settings.Max);
        that.format = settings.Format;

        that.SetValue(Mathf.Clamp(value, settings.Min, settings.Max));

        if(applyDefault)
            that.SetValue(settings.Value);
    }


}
