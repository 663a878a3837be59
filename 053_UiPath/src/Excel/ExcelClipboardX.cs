/*
 * Provides one shared placeholder object that stands for the clipboard wherever a read-write range
 * is expected. Callers detect it by reference identity, not by its members. Two metadata key names
 * are also defined here.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace UiPath.Excel
{
    public static class ExcelClipboardX
    {
        /// <summary>
        /// Keys under which clipboard copy and paste permissions are stored in metadata.
        /// </summary>
        internal const string ExcelAllowCopyToClipboardMetadataKey = "ExcelAllowCopyToClipboardMetadataKey";
        internal const string ExcelAllowPasteFromClipboardMetadataKey = "ExcelAllowPasteFromClipboardMetadataKey";

        /// <summary>
        /// Created once and reused, so reference comparison against this instance identifies the
        /// placeholder.
        /// </summary>
        public static IReadWriteRangeRef Value { get; } = new CopyToClipboardRangeRefPlaceholder();

        /// <summary>
        /// Every member throws NotSupportedException, so code must test for the placeholder before
        /// using it as a range.
        /// </summary>
        private sealed class CopyToClipboardRangeRefPlaceholder : IReadWriteRangeRef
        {
            public string Worksheet => throw new NotSupportedException();

            public string Address => throw new NotSupportedException();

            public string FirstCell => throw new NotSupportedException();

            public string FullRangeName => throw new NotSupportedException();

            public int RowCount => throw new NotSupportedException();

            public int GetNumberOfColumns() => throw new NotSupportedException();

            public IEnumerable<string> GetTableOrRangeColumns(bool extendUsedRange = true) => throw new NotSupportedException();

            public DataTable ToRawDataTable() => throw new NotSupportedException();

            public DataTable ReadAsDataTable(
                bool hasHeaders,
                bool allowDuplicateHeaderNames,
                bool visibleOnly,
                bool extendSingleCellRanges,
                ReadFormattingOptions? readFormattingOptions
                ) => throw new NotSupportedException();
        }
    }
}
