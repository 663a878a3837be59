/*
 * Converts WordSaveAsType choices to Word interop save formats and file extensions, and converts a
 * file path's extension back to a save format. Three static lookup tables hold the mappings and
 * are kept in step by hand. The two extension methods index by enum value directly. The path
 * lookup normalises the extension first and falls back to a default format.
 */
using System.Collections.Generic;

using Microsoft.Office.Interop.Word;
using static Microsoft.Office.Interop.Word.WdSaveFormat;

namespace UiPath.Word
{
    public static class WordSaveAsTypeExtensions
    {
        private static readonly Dictionary<WordSaveAsType, WdSaveFormat> WordSaveAsTypeToComType =
            new Dictionary<WordSaveAsType, WdSaveFormat>
            {
                { WordSaveAsType.XmlDocument, wdFormatXMLDocument },
                { WordSaveAsType.MacroEnabledDocument, wdFormatXMLDocumentMacroEnabled },
                { WordSaveAsType.OldDocument, wdFormatDocument },
                { WordSaveAsType.WebPage, wdFormatHTML },
                { WordSaveAsType.FilteredWebPage, wdFormatFilteredHTML },
                { WordSaveAsType.RichText, wdFormatRTF },
                { WordSaveAsType.PlainText, wdFormatText },
            };

        private static readonly Dictionary<WordSaveAsType, string> WordSaveAsTypeToExtension =
            new Dictionary<WordSaveAsType, string>
            {
                { WordSaveAsType.XmlDocument, "docx" },
                { WordSaveAsType.MacroEnabledDocument, "docm" },
                { WordSaveAsType.OldDocument, "doc" },
                { WordSaveAsType.WebPage, "html" },
                { WordSaveAsType.FilteredWebPage, "htm" },
                { WordSaveAsType.RichText, "rtf" },
                { WordSaveAsType.PlainText, "txt" },
            };

        private static readonly Dictionary<string, WdSaveFormat> ExtensionToWdSaveFormat =
            new Dictionary<string, WdSaveFormat>
            {
                { "docx", wdFormatXMLDocument },
                { "docm", wdFormatXMLDocumentMacroEnabled },
                { "doc", wdFormatDocument },
                { "html", wdFormatHTML },
                { "htm", wdFormatFilteredHTML },
                { "rtf", wdFormatRTF },
                { "txt", wdFormatText },
            };

        public static WdSaveFormat GetWdSaveFormat(this WordSaveAsType saveAsType)
        {
            // The indexer throws KeyNotFoundException for any enum value missing from the table,
            // such as an integer cast to WordSaveAsType.
            return WordSaveAsTypeToComType[saveAsType];
        }

        public static string GetExtension(this WordSaveAsType saveAsType)
        {
            return WordSaveAsTypeToExtension[saveAsType];
        }

        /// <summary>
        /// The save format of a file's extension (without case); an extension not in the map gets the default
        /// document format.
        /// </summary>
        public static WdSaveFormat GetWdSaveFormatFromExtension(string path)
        {
            // For "C:\Docs\Report.DOCX", GetExtension gives ".DOCX", which becomes "docx"; a null
            // path makes GetExtension return null, so the result is empty.
            var extension = System.IO.Path.GetExtension(path)?.TrimStart('.').ToLowerInvariant() ?? string.Empty;
            // Empty or unknown extensions such as "pdf" fall back to wdFormatDocumentDefault
            // instead of throwing.
            return ExtensionToWdSaveFormat.TryGetValue(extension, out var format) ? format : wdFormatDocumentDefault;
        }
    }
}
