/*
 * Which UI component holds a communication parameter's value. The first six values are their
 * index in CommunicationParameter.UIComponents.
 */
public enum ParameterUIComponentType
{
    INPUTFIELD = 0,
    TEXT = 1,
    DROPDOWN = 2,
    TOGGLE = 3,
    SWITCH = 4,
    SLIDER = 5,
    SLIDERBLOCK_Value,
    SLIDERBLOCK_Percentage
}
