/*
 * Defines sixteen colour indices and a 32-bit set of per-character display attributes for the
 * terminal screen image. Colour values run from 0 to 15. Attribute members are single bits
 * combined with bitwise OR, plus composite masks built from them.
 */
using System;

namespace Ralmera.TTermCore
{
    public enum Color : byte
    {
        // Basic colors
        colBlack = 0,
        /// <summary>
        /// Later colours take consecutive values after colBlack, so colBlue is 1 and colWhite is
        /// 15; inserting or reordering a member changes every stored value after it.
        /// </summary>
        colBlue,
        colGreen,
        colCyan,
        colRed,
        colMagenta,
        colBrown,
        colLightGrey,
        colGrey,
        colBrightBlue,
        colBrightGreen,
        colBrightCyan,
        colBrightRed,
        colBrightMagenta,
        colYellow,
        colWhite
    };

    [Flags]
    public enum Attribute : uint
    {
	    attrNormal         = 0,  // No attribute set
        attrBlink          = 1,
	    attrUnderline      = 2,
	    attrBold           = 4,
	    attrDim            = 8,
	    attrReverse        = 16,
	    attrOverline       = 32,
	    attrStrikeout      = 64,
	    attrInvisible      = 128,
	    attrLeftOver       = 256,
	    attrRightOver      = 512,
	    attrLeftUnder      = 1024,
	    attrRightUnder     = 2048,
	    attrVertLine       = 4096,
	    attrUnderdot       = 8192,
	    attrColumnSeparatorDot = 2048 * 1024,
	    attrColumnSeparatorUnd = 2048 * 2048,
	    attrBox            = 16384,
	    attrLeftvert       = 32768,
	    attrDblWidth       = 65536,
	    attrDblWidthSkip   = 131072,
	    attrExplicitFgColour = 131072 * 2,
	    attrExplicitBgColour = 131072 * 4,
	    attrHalfWidth      = 131072 * 8,
	    attrItalic         = 131072 * 16,
	    attrSubscript      = 4194304,
	    attrSuperscript    = 8388608,

	    attrAll            = 4294967295,
	    /// <summary>
	    /// 126 * 128 is 16128, the six bits 256 through 8192, which are attrLeftOver up to
	    /// attrUnderdot.
	    /// </summary>
	    attrAllIbm         = 126 * 128,
	    attrAllDrawable    = 32610,
	    attrDblWidthOrSkip = attrDblWidth | attrDblWidthSkip,
	    attrExplicitColour = attrExplicitFgColour | attrExplicitBgColour,
    }
}
