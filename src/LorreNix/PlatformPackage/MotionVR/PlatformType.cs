namespace LorreNix.PlatformPackage.MotionVR
{
    /// <summary>
    /// Motion platform configured in MotionVR.settings.
    /// </summary>
    public enum PlatformType
    {
        None,
        MotionSystem_PS_2RM_150,
        MotionSystem_PS_3TM_1000,
        ProSimu_P5MP,
        Simulator
    }
}
