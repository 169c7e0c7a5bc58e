/*
 * Shared UI colors. The two input field properties just return their public static fields, so
 * reassigning those fields changes what the properties return everywhere, as with the other public
 * color fields.
 */
using UnityEngine;

public static class UIConstants
{
    public static Color InputFieldErroneousColor {
        get {
            return _inputFieldErroneousColor;
        }
    }

    public static Color InputFieldNormalColor {
        get {
            return _inputFieldNormalColor;
        }
    }

    /// <summary>
    /// The patient height field uses these two colors to flag invalid and valid entries.
    /// </summary>
    public static Color _inputFieldErroneousColor = new Color(1, 0.85490f, 0.85490f);
    public static Color _inputFieldNormalColor = Color.white;

    public static Color Blue = new Color(0.12156863f, 0.6431373f, 0.87058824f);
    public static Color Orange = new Color(0.9254902f, 0.39215687f, 0.101960786f);
    public static Color DarkGrey = new Color(0.2509804f, 0.2509804f, 0.25882354f);
    public static Color Grey = new Color(0.7254902f, 0.7254902f, 0.7254902f);
    public static Color LightGrey = new Color(0.8745098f, 0.88235295f, 0.8862745f);
}
