/*
 * Vendor-neutral enums for display connectors, output and display kinds, fan speed units, GPU
 * vendors and tuning configuration data; each member has an explicit number, so an int cast to one
 * of them keeps its meaning if members are reordered.
 */
namespace Norrano.EasyTune.GraphicsCard
{
    public enum DisplayConnectorType : int
    {
        Unknown = 0,
        VGA = 1,
        DVI_D = 2,
        DVI_I = 3,
        ATICVDONGLE_NTS = 4,
        ATICVDONGLE_JPN = 5,
        ATICVDONGLE_NONI2C_JPN = 6,
        ATICVDONGLE_NONI2C_NTSC = 7,
        PROPRIETARY = 8,
        /// <summary>
        /// No member has the value 9, so casting 9 gives an unnamed DisplayConnectorType whose
        /// ToString is just the number.
        /// </summary>
        HDMI_TYPE_A = 10,
        HDMI_TYPE_B = 11,
        SVIDEO = 12,
        Composite = 13,
        RCA_3COMPONENT = 14,
        DisplayPort = 15,
        EDP = 16,
        WirelessDisplay = 17,
    }

    public enum DisplayOutputType : int
    {
        Unknown = 0,
        Composite = 1,
        SVideo = 2,
        Analog = 3,
        Digital = 4,
    }

    public enum DisplayType : int
    {
        /// <summary>
        /// Monitor is 0, so a default-initialised DisplayType reads as Monitor; this enum has no
        /// Unknown member.
        /// </summary>
        Monitor = 0,
        Television = 1,
        LcdPanel = 2,
        DigitalFlatPanel = 3,
        ComponentVideo = 4,
        Projector = 5,
    }

    public enum FanSpeedType : int
    {
        Percent = 0,
        RPM = 1,
        UserDefined = 2
    }

    /// <summary>
    /// Zero is Unknown, and the uint base type lets the two vendor numbers be compared without sign
    /// conversion.
    /// </summary>
    public enum GraphicsHardwareVendor : uint
    {
        Unknown = 0x0000,
        NVIDIA = 0x10DE,
        ATI = 0x1002,
    }

    public enum TuningConfigDataFanCustomizedFlag : int
    {
        None = 0,
        Automatic = 1,
        Manual = 2,
        UserDefined = 3,
    }

    public enum TuningConfigDataType : int
    {
        None = 0,
        Frequency = 1,
        Voltage = 2,
        Fan = 3,
        Temperature = 4,
    }
}
