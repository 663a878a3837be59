using System.ComponentModel;

namespace UiPath.Activities.System.Encode
{
    /// <summary>Text encodings by code page number.</summary>
    public enum CodePages
    {
        Utf16 = 1200,
        Utf16BigEndian = 1201,
        Windows1250 = 1250,
        Windows1251 = 1251,
        Windows1252 = 1252,
        Windows1253 = 1253,
        Windows1254 = 1254,
        Utf32 = 12000,
        Utf32BigEndian = 12001,
        Ascii = 20127,
        Iso88591 = 28591,
        Utf7 = 65000,
        Utf8 = 65001
    }
}
