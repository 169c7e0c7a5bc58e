namespace LorreNix.PlatformPackage.StaticVR
{
    /// <summary>
    /// Platform model the plates are mounted in: the KFORCE plates alone, or inside the MotionVR platform.
    /// </summary>
    public enum Model
    {
        StaticVR,
        MotionVR
    }
}
