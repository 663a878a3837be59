/*
 * Plain data holders that session calls fill through out parameters. Every class except ScreenSize
 * exposes public mutable fields; ScreenSize is fixed once constructed.
 */
namespace Ralmera.TTermCore
{
    /// <summary>
    /// Bundles the four arrays that DispReadText, DispReadAttrs and DispReadColors return
    /// separately. LineText, LineCharAttrs and LineColors each hold one part of it.
    /// </summary>
    public class LineData
    {
        public char[] chars;
        public uint[] attr;
        public Color[] fg;
        public Color[] bg;
    }

    public class LineText
    {
        public char[] chars;
    }

    public class LineCharAttrs
    {
        public uint[] attr;
    }

    public class LineColors
    {
        public Color[] fg;
        public Color[] bg;
    }

    public class LineAttrs
    {
        public uint[] lineAttr;
    }

    public class ScreenImageInfo
    {
        public int height;
        public int width;
        public int history;
    }

    public class ScreenSize
    {
        public ScreenSize(int height, int width)
        {
            Height = height;
            Width = width;
        }

        /// <summary>
        /// These are get-only properties assigned only in the constructor, so a ScreenSize cannot
        /// change after it is created.
        /// </summary>
        public int Height { get; }
        public int Width { get; }
    }

    public class ScreenPosition
    {
        public int row;
        public int col;

        public ScreenPosition()
        {
            row = col = 0;
        }

        public ScreenPosition(int r, int c)
        {
            row = r;
            col = c;
        }
    }

    public class ColorDef
    {
        public byte red;
        public byte green;
        public byte blue;
        public byte alpha;
    }

    public class Palette
    {
        public int[] ARGB;

    }

    public class CursorAttributes
    {
        public bool visible;
        public bool blinking;
        /// <summary>
        /// style defaults to 0, which is not a CursorStyle member because that enum starts at
        /// csFullBlock = 1.
        /// </summary>
        public CursorStyle style;
    }

    public class EmFieldInfo
    {
        public int row;
        public int col;
        public uint fldAttr;
        public uint visualAttr;
        public int length;
    }
    public class Selection
    {
        public bool active;
        public int startRow;
        public int startCol;
        public int endRow;       
        public int endCol;
        public ScreenRegionType selectionType;
    }
}
