namespace LorreNix.PlatformPackage.StaticVR
{
    /// <summary>
    /// One-byte commands sent to the KFORCE plates.
    /// </summary>
    public enum StaticVRByteCode : byte
    {
        GET_NAME = 0x01,
        STOP_DATAFLOW = 0x02,
        START_DATAFLOW = 0x03,
        SET_FREQUENCY_75HZ = 0x04,
        START_SOLVIRA_PROTOCOL = 0x05
    }
}
