namespace GarvoBex
{
    /// <summary>
    /// PCM sample formats, as listed in the format combo box.
    /// </summary>
    public enum PcmFormat
    {
        PCM_8_BIT,
        PCM_16_BIT,
        PCM_32_BIT,
        PCM_FLOAT,
        PCM_24_BIT_PACKED,
        PCM_8_24_BIT
    }

    /// <summary>
    /// Capture sources of a channel; UNUSED marks a channel without source.
    /// </summary>
    public enum AudioSource
    {
        AMIC0 = 0,
        AMIC1,
        AMIC2,
        AMIC3,
        AMIC4,
        AMIC5,
        AMIC6,
        AMIC7,
        DMIC0 = 0x10,
        DMIC1,
        DMIC2,
        DMIC3,
        DMIC4,
        DMIC5,
        DMIC6,
        DMIC7,
        UNUSED = 0xFFFF
    }

    public enum AudioTestMode
    {
        RecordOnly,
        RecordAndPlay
    }

    public enum PrivevioDeviceType
    {
        RTPIN_IN_MIC
    }

    /// <summary>
    /// Result of a recorder step.
    /// </summary>
    public enum PrivevioStatus
    {
        Success,
        PrepareFailed,
        PortError,
        Timeout,
        ChipMismatch,
        Rejected
    }
}
