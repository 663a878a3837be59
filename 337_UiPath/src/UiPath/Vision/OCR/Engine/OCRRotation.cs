using System.Runtime.Serialization;

namespace UiPath.Vision.OCR.Engine
{
    /// <summary>
    /// How far the text is turned on the page. The engines name the same turns in three ways:
    /// RotateN and RotatedN count degrees counter-clockwise, ClockwiseN counts them clockwise, so
    /// Clockwise90 is the same turn as Rotate270.
    /// </summary>
    [DataContract]
    public enum OCRRotation
    {
        [EnumMember] Rotate0 = 0,
        [EnumMember] Rotate90 = 1,
        [EnumMember] Rotate180 = 2,
        [EnumMember] Rotate270 = 3,

        NoRotation = Rotate0,
        Rotated90 = Rotate90,
        Rotated180 = Rotate180,
        Rotated270 = Rotate270,
        Clockwise90 = Rotate270,
        Clockwise180 = Rotate180,
        Clockwise270 = Rotate90,
    }
}
