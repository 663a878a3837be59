/*
 * Declares the contracts for turning text into a DataTable. A formatter accepts either raw text
 * with format options or rectangles paired with text. The option sets steer column splitting,
 * string and newline handling, and header use. A type detector tests whether a string converts to
 * its Type.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace UiPath.Core.Format
{
    internal interface ITableFormatter
    {
        System.Data.DataTable Format(string text, IFormatOptions formatOptions, ITableOptions tableOptions);
        System.Data.DataTable Format(IEnumerable<KeyValuePair<Rectangle, string>> textChunks, ITableOptions tableOptions);

    }

    public interface ITableOptions
    {
        bool AutoDetectTypes { get; }
        bool UseColumnHeader { get; }
        bool UseRowHeader { get; }
    }

    public interface IFormatOptions
    {
        string ColumnSeparators { get; }
        bool PreserveStrings { get; }
        string NewLineSeparator { get; }
        IEnumerable<int> ColumnSizes { get; }
        bool PreserveNewLines { get; }
    }

    internal interface ITypeDetector
    {
        System.Type Type { get; }

        bool CanConvert(string value, out object result);
    }
}
