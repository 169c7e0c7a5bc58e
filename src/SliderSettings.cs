/*
 * Range, default value and display format that Utilities.ApplySettings gives a slider block.
 */
public class SliderSettings
{
    public float Min;
    public float Max;
    public float Value;
    public string Format;
}
