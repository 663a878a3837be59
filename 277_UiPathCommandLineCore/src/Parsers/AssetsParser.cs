/*
 * Turns a CSV file of assets into AssetModel objects plus a list of errors. GetAssetsFromFile
 * checks that the file exists and loads it into a DataTable, with the first record as the header.
 * It stops early only on a missing file or malformed CSV. ParseAssets then checks each row for
 * column count, duplicate names, a known type and a convertible value. A bad row adds an error and
 * is skipped while later rows go on, and the call returns true only when no errors were gathered.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using CsvHelper;
using CsvHelper.Configuration;
using UiPath.CommandLine.Core.Models;
using UiPath.CommandLine.Core.Properties;
using UiPath.CommandLine.Core.Utils;
using UiPath.CommandLine.Core.Utils.Contracts;
using UiPath.Orchestrator.Web.ClientV3;

namespace UiPath.CommandLine.Core.Parsers
{
    public class AssetsParser : IAssetsParser
    {
        /// <summary>
        /// These are compared against the lowercased type cell, so "Integer" and "BOOL" are
        /// accepted.
        /// </summary>
        private const string TypeInteger = "integer";
        private const string TypeBool = "bool";
        private const string TypeBoolean = "boolean";
        private const string TypeCredential = "credential";
        private const string TypeText = "text";

        /// <summary>
        /// This text is inserted into the error message for malformed CSV.
        /// </summary>
        public static readonly string LinkToCsvFormatReferenceDocumentation = "https://uipath.com";
        /// <summary>
        /// Both out lists are always non-null. When requiresAllColumns is false, name-only rows are
        /// also accepted.
        /// </summary>
        public bool GetAssetsFromFile(string assetsFile, out IList<AssetModel> assets,
            out IList<string> errors, bool requiresAllColumns = true)
        {
            assets = new List<AssetModel>();
            errors = new List<string>();

            if (!File.Exists(assetsFile))
            {
                errors.Add(string.Format(UiPath_Extensions_CommandLine_Core.AssetsFileDoesNotExistError,
                    assetsFile.WrapPii()));
                return false;
            }

            // The first CSV record becomes the DataTable column names, and each later record
            // becomes a row.
            var dt = new DataTable();
            var configuration = new CsvConfiguration(CultureInfo.InvariantCulture)
            {
                AllowComments = true,
                Mode = CsvMode.RFC4180
            };

            // because CSVs being inputted by users may have missing fields, TrimOptions.InsideQuotes will not work
            using (var reader = new StreamReader(assetsFile, Encoding.UTF8))
            using (var csv = new CsvReader(reader, configuration))
            {
                try
                {
                    using var dr = new CsvDataReader(csv);
                    dt.Load(dr);
                }
                catch (BadDataException badDataException)
                {
                    // Loading stops at the first malformed record, so no assets are parsed at all
                    // in that case.
                    errors.Add(string.Format(UiPath_Extensions_CommandLine_Core.InvalidCSVColumnValue, LinkToCsvFormatReferenceDocumentation, GetRawRecordFromBadDataException(badDataException)));
                    return false;
                }
            }

            ParseAssets(assetsFile, assets, errors, requiresAllColumns, dt);

            return errors.Count == 0;
        }

        private static void ParseAssets(string assetsFile, IList<AssetModel> assets, IList<string> errors, bool requiresAllColumns,
            DataTable dt)
        {
            int lineNumber = 2;

            // Names are compared case-sensitively, so "Asset" and "asset" are distinct.
            var assetNames = new SortedSet<string>();

            foreach (DataRow row in dt.Rows)
            {
                // Each cell becomes a string with line endings trimmed at both ends; an empty
                // field comes back as an empty string.
                var cells = row.ItemArray?.Select(x => x?.ToString()?.TrimLineEndingsInFrontAndBack()).ToArray();

                if (cells == null)
                {
                    errors.Add(string.Format(UiPath_Extensions_CommandLine_Core.UnknownParseCSVFileError,
                        assetsFile.WrapPii(), lineNumber));
                    continue;
                }

                var columnsLength = cells.Length;
                // The DataTable column lookup ignores case, so a "Description" header also counts.
                var hasDescriptionColumn = dt.Columns.Contains("description");
                if (hasDescriptionColumn)
                {
                    columnsLength--;
                }
                // For example, a name,type,value,description header gives 4 cells, minus 1 for
                // description, which is 3: a full row.
                var allColumns = columnsLength == 3;
                if (requiresAllColumns && !allColumns)
                {
                    errors.Add(string.Format(
                        UiPath_Extensions_CommandLine_Core.InvalidCSVFormatForThreeColumnsErrror,
                        cells.Length, lineNumber));
                    continue;
                }

                // When the row is not full, only a single name cell is allowed.
                if (!allColumns && cells.Length != 1)
                {
                    errors.Add(string.Format(
                        UiPath_Extensions_CommandLine_Core.InvalidCSVFormatForOneOrThreeColumnsErrror,
                        cells.Length, lineNumber));
                    continue;
                }

                var name = cells[0];
                var asset = new AssetModel { Name = name };

                if (hasDescriptionColumn)
                {
                    // The description is always read from the fourth cell, wherever the
                    // description header sits.
                    asset.Description = cells[3];
                }

                // Name-only rows are added before the duplicate check and get no type or value.
                if (!allColumns)
                {
                    assets.Add(asset);
                    //create new assets
                    continue;
                }


                var type = cells[1].Trim();
                var value = cells[2];

                // The first row with a name is kept, and later rows with that name become errors.
                if (assetNames.Contains(name))
                {
                    errors.Add($"Duplicated asset name {name.WrapPii()} at line {lineNumber}");
                    continue;
                }
                assetNames.Add(name);

                // The trimmed type cell is matched here, so surrounding spaces do not make the
                // type invalid, and the error message shows the same trimmed text.
                if (!IsValidType(type, out var assetValueType, out var converter))
                {
                    errors.Add(
                        $"Invalid type {type} for asset {name.WrapPii()} at line {lineNumber}. Valid types are interger, bool/boolean, credential, text");
                    continue;
                }

                asset.Type = assetValueType;
                try
                {
                    // A bad value, such as "abc" for integer or "yes" for bool, throws and the
                    // asset is not added. Its name is already recorded, though, so a later row
                    // with that name is reported as a duplicate.
                    asset.Value = converter(value);
                    assets.Add(asset);
                }
                catch (Exception)
                {
                    errors.Add(
                        $"Invalid value {value} for asset {name.WrapPii()} of type {type} at line {lineNumber}.");
                }
            }
        }

        private static string GetRawRecordFromBadDataException(BadDataException badDataException)
        {
            string exceptionMessage = badDataException.Message;
            // This skips "RawRecord:" and the one character after it. If the marker is absent,
            // IndexOf returns -1, so the text is taken from index 10.
            int startIndex = exceptionMessage.IndexOf("RawRecord:") + "RawRecord:".Length + 1;
            return exceptionMessage.Substring(startIndex).Trim().WrapPii();
        }

        private static bool IsValidType(string typeName, out AssetValueType2 type,
            out Func<string, dynamic>? converter)
        {
            // These defaults are what the out values hold when the type name is not recognised.
            type = AssetValueType2.Bool;
            converter = default;

            switch (typeName.ToLower())
            {
                case TypeInteger:
                    type = AssetValueType2.Integer;
                    // int.Parse accepts "12" but throws on "1.5" or an empty cell.
                    converter = val => int.Parse(val);
                    return true;
                case TypeCredential:
                    type = AssetValueType2.Credential;
                    // "user::pass" gives ["user", "pass"], and the limit of 2 keeps "a::b::c" as
                    // ["a", "b::c"]. Empty parts are dropped, so "::pass" gives ["pass"].
                    converter = val => val.Split(new[] { "::" }, 2, StringSplitOptions.RemoveEmptyEntries);
                    return true;
                case TypeBoolean:
                case TypeBool:
                    type = AssetValueType2.Bool;
                    // bool.Parse accepts "true" or "false" in any case but throws on "1" or "yes".
                    converter = val => bool.Parse(val);
                    return true;
                case TypeText:
                    type = AssetValueType2.Text;
                    // Text keeps the cell as it was read, after line-ending trimming.
                    converter = val => val;
                    return true;
                default:
                    return false;
            }
        }
    }
}
