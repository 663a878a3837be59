/*
 * Opens an existing .xlsx file read-only through the Open XML SDK, for lookups that need no Excel
 * process. The constructor resolves the path and checks for encryption. It then either decrypts
 * the file into memory with the given password or opens the file stream directly, and wraps the
 * resulting SpreadsheetDocument in an OpenXmlWorkbook. Range and pivot queries go through that
 * wrapper. Dispose releases the stream and the document once.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using UiPath.Excel.Contract;
using UiPath.Excel.Encryption;
using UiPath.Excel.OpenXml;
using UiPath.Excel.Properties;

namespace UiPath.Excel
{
    internal class OpenXmlWorkbookFile : ISimpleWorkbookFile
    {
        #region Private Members

        /// <summary>
        /// The current FileStream of the workbook file
        /// </summary>
        private FileStream _fileStream;

        /// <summary>
        /// The current spreadsheet document
        /// </summary>
        private SpreadsheetDocument _currentWorkbook;

        /// <summary>
        /// The workbook object to operate on
        /// </summary>
        private readonly OpenXmlWorkbook _workbook;

        /// <summary>
        /// Value for disposed
        /// </summary>
        private bool _disposed;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an Excel OpenXml workbook file instance
        /// </summary>
        /// <param name="options">Options for creating the file instance</param>
        public OpenXmlWorkbookFile(SimpleWorkbookFileOptions options)
        {
            // Any failure while opening disposes what was acquired so far, then rethrows the
            // original exception unchanged.
            try
            {
                var workbookPath = Path.GetFullPath(options.FilePath);

                // With createNew false this call either throws for a missing file or returns
                // false, so one of the open paths below always runs.
                if (CreateFileIfNotExists(createNew: false, workbookPath))
                {
                    return;
                }

                // Encrypted files go through decryption into memory, and _fileStream then stays
                // null; plain files are read from a shared file stream.
                if (OfficeCryptography.IsEncrypted(workbookPath))
                {
                    // file is encrypted
                    DecryptAndSetCurrentWorkbook(options, workbookPath);
                }
                else
                {
                    // file is not encrypted
                    OpenFileDirectlyAndSetCurrentWorkbook(options, workbookPath);
                }
            }
            catch
            {
                this.Dispose();
                throw;
            }

            // Built only after opening succeeds, so every method can rely on _workbook being set.
            this._workbook = new OpenXmlWorkbook(this._currentWorkbook);
        }

        #endregion

        #region Public Members

        /// <inheritdoc/>
        public bool FileIsNotOpen { get; set; }

        #endregion

        #region ISimpleWorkbookFile

        /// <summary>
        /// Disposes the workbook file
        /// </summary>
        public void Dispose()
        {
            // Finalization is suppressed, although the class declares no finalizer.
            this.Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <inheritdoc/>
        public IWorkbookNamedItems NamedItems
        {
            // Each read wraps the same workbook in a new named-items object.
            get { return new OpenXmlWorkbookFileNamedItems(this._workbook); }
        }

        #endregion

        #region Methods

        /// <inheritdoc/>
        public int GetRangeNumberOfColumns(string sheetName, string rangeAddress)
        {
            // Every failure here is an ArgumentException: a missing sheet or a range address that
            // cannot be resolved.
            var sheet = this._workbook.Sheet(sheetName);

            if (sheet == null)
            {
                throw new ArgumentException(UiPath_Excel.SheetDoesNotExist);
            }

            if (string.IsNullOrEmpty(rangeAddress))
            {
                // With no address this gives the column number of the used range's last cell
                // rather than the used range's column count, and 0 for a sheet with nothing used.
                return sheet.RangeUsed?.LastAddress.ColumnNumber ?? 0;
            }

            var range = sheet.Range(rangeAddress);

            if (range == null)
            {
                throw new ArgumentException(string.Format(UiPath_Excel.RangeDoesNotExist, rangeAddress));
            }

            return range.NumberOfColumns;
        }

        /// <summary>
        /// Reports the first column's name and index of the address, or of the used range when the
        /// address is empty. Both are null when the sheet has no used range.
        /// </summary>
        public ExcelRangeMetadata GetRange(string sheetName, string rangeAddress)
        {
            var range = this.GetRangeInternal(sheetName, rangeAddress);
            var metadata = new ExcelRangeMetadata()
            {
                FirstAddressColumnName = range?.FirstAddress?.ColumnName,
                FirstAddressColumnIndex = range?.FirstAddress?.ColumnNumber
            };

            return metadata;
        }

        /// <summary>
        /// Disposes the workbook file
        /// </summary>
        /// <param name="disposing">Are we disposing?</param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls harmless, including the call from the
            // constructor's failure path.
            if (_disposed)
            {
                return;
            }

            // Either object may be null when opening failed part way or the file was decrypted
            // into memory.
            this._fileStream?.Close();
            this._currentWorkbook?.Dispose();

            _disposed = true;
        }

        /// <summary>
        /// Same lookup rules as GetRangeNumberOfColumns, but returns the range itself, which can be
        /// null for an empty address on an empty sheet.
        /// </summary>
        private OpenXmlRange GetRangeInternal(string sheetName, string rangeAddress)
        {
            var sheet = this._workbook.Sheet(sheetName);

            if (sheet == null)
            {
                throw new ArgumentException(UiPath_Excel.SheetDoesNotExist);
            }

            if (string.IsNullOrEmpty(rangeAddress))
            {
                return sheet.RangeUsed;
            }

            var range = sheet.Range(rangeAddress);

            if (range == null)
            {
                throw new ArgumentException(string.Format(UiPath_Excel.RangeDoesNotExist, rangeAddress));
            }

            return range;
        }

        /// <summary>
        /// Creates a new file for the workbook if it does not exist already
        /// </summary>
        /// <param name="createNew">Should the file be created if it does not exist?</param>
        /// <param name="workbookPath">The path of the workbook file</param>
        /// <returns>True if a new file has been created, false otherwise</returns>
        private bool CreateFileIfNotExists(bool createNew, string workbookPath)
        {
            // Only a missing file leads to creation or to the WorkbookDoesNotExist error.
            var fileExists = File.Exists(workbookPath);

            if (!fileExists)
            {
                // file does not exist
                if (createNew)
                {
                    // create a new file
                    this._currentWorkbook = SpreadsheetDocument.Create(workbookPath, SpreadsheetDocumentType.Workbook);
                    return true;
                }
                else
                {
                    throw new ArgumentException(UiPath_Excel.WorkbookDoesNotExist);
                }
            }

            return false;
        }

        /// <summary>
        /// Opens the Excel file and instantiates <see cref="_currentWorkbook"/> without decrypting it because it is not encrypted
        /// </summary>
        /// <param name="options">The input options</param>
        /// <param name="workbookPath">The path of the workbook</param>
        private void OpenFileDirectlyAndSetCurrentWorkbook(SimpleWorkbookFileOptions options, string workbookPath)
        {
            // A password supplied for an unencrypted file is rejected, not ignored.
            if (!string.IsNullOrWhiteSpace(options.Password))
            {
                throw new ArgumentException(UiPath_Excel.FileDoesNotNeedPassword);
            }

            try
            {
                // Read-only access with FileShare.ReadWrite lets the file be read while another
                // process, such as Excel, has it open for writing.
                this._fileStream = new FileStream(workbookPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                this._currentWorkbook = SpreadsheetDocument.Open(this._fileStream, false);
            }
            catch (IOException)
            {
                // A sharing or lock failure is reported as an ExcelException saying the file is
                // locked for reading, and the original IOException is not kept.
                throw new ExcelException(UiPath_Excel.OpenXml_FileLockedForRead);
            }
        }

        /// <summary>
        /// Lists the field names of a pivot table, each tagged with its role. The order is filter
        /// fields, then row fields, then column fields, each in the table's own order. A missing
        /// sheet, missing table or missing cache definition gives an empty sequence.
        /// </summary>
        public IEnumerable<string> GetPivotTableFields(string sheetName, string pivotTableName)
        {
            var fieldNames = new List<string>();

            var pivotTablePart = _workbook
                .Sheet(sheetName)?.PivotTables?
                .FirstOrDefault((pt)=> pt.PivotTableDefinition.Name == pivotTableName);
            if (pivotTablePart is null)
            {
                return Enumerable.Empty<string>();
            }

            var pivotCacheField = pivotTablePart.PivotTableCacheDefinitionPart?.PivotCacheDefinition?.CacheFields;
            if (pivotCacheField is null)
            {
                return Enumerable.Empty<string>();
            }

            var pageFields = pivotTablePart.PivotTableDefinition?.PageFields;
            var rowFields = pivotTablePart.PivotTableDefinition?.RowFields;
            var colFields = pivotTablePart.PivotTableDefinition?.ColumnFields;
            if (pageFields != null)
            {
                foreach (var pageField in pageFields.OfType<PageField>().Where(x => x != null))
                {
                    var fieldIndex = pageField.Field.Value;
                    // Field indexes refer to positions among the cache definition's child
                    // elements, which is where each field's name is kept.
                    var cacheField = (CacheField)pivotCacheField.ChildElements[fieldIndex];
                    if (cacheField != null)
                    {
                        fieldNames.Add($"{cacheField.Name} [Filter]");
                    } 
                }
            }

            if (rowFields != null)
            {
                foreach (var fieldsElement in rowFields.OfType<Field>().Where(x => x != null))
                {
                    var fieldIndex = fieldsElement.Index;
                    // Row and column entries with a negative index name no cache field and are
                    // skipped; page fields are not checked this way.
                    if (fieldIndex < 0) continue;
                    var cacheField = (CacheField)pivotCacheField.ChildElements[fieldIndex];
                    if (cacheField != null)
                    {
                        fieldNames.Add($"{cacheField.Name} [Row labels]");
                    }
                }
            }

            if (colFields != null)
            {
                foreach (var fieldsElement in colFields.OfType<Field>().Where(x => x != null))
                {
                    var fieldIndex = fieldsElement.Index;
                    if (fieldIndex < 0) continue;
                    var cacheField = (CacheField)pivotCacheField.ChildElements[fieldIndex];
                    if (cacheField != null)
                    {
                        fieldNames.Add($"{cacheField.Name} [Column labels]");
                    }
                }
            }

            // A field used in several areas appears once per area, with a different tag each time.
            return fieldNames;
        }

        /// <summary>
        /// Opens the Excel file and instantiates <see cref="_currentWorkbook"/> after decrypting it
        /// </summary>
        /// <param name="options">The input options</param>
        /// <param name="workbookPath">The path of the workbook</param>
        private void DecryptAndSetCurrentWorkbook(SimpleWorkbookFileOptions options, string workbookPath)
        {
            // An encrypted file without a password fails before any decryption is tried.
            if (string.IsNullOrWhiteSpace(options.Password))
            {
                throw new ArgumentNullException(UiPath_Excel.FileNeedsPassword);
            }

            // decrypt the file first
            var memoryStream = new MemoryStream();
            // The decrypted package lives only in memory, so the file on disk is not held open
            // after this call.
            OfficeCryptography.DecryptFile(workbookPath, options.Password, memoryStream, true);

            // use the decrypted in-memory stream to instantiate spreadsheet document
            this._currentWorkbook = SpreadsheetDocument.Open(memoryStream, false);
        }

        #endregion
    }
}
