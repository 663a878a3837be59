/*
 * Declares shared OCR enums: combinable font-style flags, page rotation in degrees with alias
 * names, and the kinds of detected text.
 */
using System;
using System.Runtime.CompilerServices;
using UiPath.OCR.Contracts.Scrape;

namespace UiPath.OCR.Contracts
{
    [Flags]
    public enum FontStyles
    {
        None = 0,
        Normal = 1,
        Bold = 2,
        Italic = 4,
        Underlined = 8
    }

    public enum OCRRotation
    {
        None = 0,
        Rotated90 = 90,
        Rotated180 = 180,
        Rotated270 = 270,
        Other = 1000,
        /// <summary>
        /// The Rotate* names and Unknown are aliases sharing the values above, so both spellings
        /// compare equal.
        /// </summary>
        Rotate0 = None,
        Rotate90 = Rotated90,
        Rotate180 = Rotated180,
        Rotate270 = Rotated270,
        Unknown = Other
    }
}

namespace UiPath.OCR.Contracts.DataContracts 
{
    public enum TextType
    {
        Unknown = 0,
        Text = 1,
        Checkbox = 2,
        Handwriting = 3,
        Barcode = 4,
        QRcode = 5,
        Stamp = 6,
        Logo = 7
    }
}
