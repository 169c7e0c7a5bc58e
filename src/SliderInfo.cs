/*
 * A plain slider description: a begin value, an end value, a default value and the MovePlain flag.
 * The default constructor gives the range 0 to 1 with default 0. The other constructors store
 * values as given, with no check that DefaultValue lies between BeginValue and EndValue.
 */
using System.ComponentModel;

public class SliderInfo
{
    public float BeginValue;
    public float EndValue;
    public float DefaultValue;
    public bool MovePlain;

    public SliderInfo()
    {
        BeginValue = 0f;
        EndValue = 1f;
        DefaultValue = 0f;
        MovePlain = false;
    }
    
    public SliderInfo(float beginValue, float endValue, float defaultValue, bool movePlain)
    {
        BeginValue = beginValue;
        EndValue = endValue;
        DefaultValue = defaultValue;
        MovePlain = movePlain;
    }
    
    public SliderInfo(SliderInfo other)
    {
        BeginValue = other.BeginValue;
        EndValue = other.EndValue;
        DefaultValue = other.DefaultValue;
        MovePlain = other.MovePlain;
    }

    public SliderInfo Clone()
    {
        return new SliderInfo(this);
    }
}
