/*
 * Parses comma-separated text from a stream, a path or a string into jagged rows of fields,
 * honoring quoted fields. Equality compares only shape: the same row count, column count and
 * per-row field counts, and every field's length must match, whatever the characters. For example,
 * "ab,c" equals "xy,z". The hash uses only first-row field lengths, so equal instances always
 * share a hash.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.VisualBasic.FileIO;

namespace UiPath.Semantic.Activities.Services;

internal class CsvData : IEquatable<CsvData>
{
    private readonly int _hashCode;

    public static CsvData ReadFromStream(Stream stream)
    {
        var parser = new TextFieldParser(stream);
        return ReadFrom(parser);
    }
    public static CsvData ReadFromPath(string path)
    {
        var parser = new TextFieldParser(path);
        return ReadFrom(parser);
    }
    public static CsvData ReadFromString(string value)
    {
        // ReadFrom reads every row before returning, so disposing the reader afterwards is safe.
        using var reader = new StringReader(value);
        var parser = new TextFieldParser(reader);
        return ReadFrom(parser);
    }
    private static CsvData ReadFrom(TextFieldParser parser)
    {
        parser.SetDelimiters(",");
        parser.HasFieldsEnclosedInQuotes = true;
        var items = new List<string[]>();
        // Rows keep whatever field count each line yields, so Lines may be ragged.
        while (!parser.EndOfData)
        {
            var fields = parser.ReadFields();
            items.Add(fields);
        }
        return new CsvData(items.ToArray());
    }

    public CsvData(string[][] lines)
    {
        Lines = lines;
        // ColumnCount is the widest row: rows of 2 and 3 fields give 3, and no rows gives 0.
        ColumnCount = lines.Any() ? lines.Max(l => l.Length) : 0;
        if (lines.Any())
        {
            // The hash comes from the first row's field lengths joined with ", ". With no rows it stays 0.
            _hashCode = string.Join(", ", lines[0].Select(f => f.Length)).GetHashCode();
        }
    }

    public string[][] Lines { get; }
    public int ColumnCount { get; }

    public bool Equals(CsvData other)
    {
        if (other is null)
        {
            return false;
        }
        if (ReferenceEquals(this, other))
        {
            return true;
        }
        if (ColumnCount != other.ColumnCount || Lines.Length != other.Lines.Length)
        {
            return false;
        }
        for (var index = 0; index < Lines.Length; index++)
        {
            if (Lines[index].Length != other.Lines[index].Length)
            {
                return false;
            }
            for (var subIndex = 0; subIndex < Lines[index].Length; subIndex++)
            {
                if (Lines[index][subIndex].Length != other.Lines[index][subIndex].Length)
                {
                    return false;
                }
            }
        }
        return true;
    }
    /// <summary>
    /// A non-CsvData argument becomes null through the cast and compares unequal.
    /// </summary>
    public override bool Equals(object obj)
    {
        return Equals(obj as CsvData);
    }
    public override int GetHashCode()
    {
        return _hashCode;
    }
}
