using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Excel.Helpers;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities.Design.Services
{
    /// <summary>
    /// A simple factory to retrieve an ISimpleWorkbookFile instance
    /// </summary>
    /// This is not meant to be thread safe
    internal class SimpleWorkbookFileFactory : ISimpleWorkbookFileFactory
    {
        #region Members and Constructor
        /// <summary>
        /// Formats readable without a running spreadsheet application.
        /// </summary>
        private static readonly string[] _xmlSupportedExtensions = new[] { ".xlsx", ".xlsm" };
        private static readonly string[] _excelSupportedExtensions = new[] { ".xlsx", ".xlsm", ".xls", ".xlsb" };

        /// <summary>
        /// Not thread safe; options must not be null and its path is checked before any file is
        /// opened.
        /// </summary>
        public ISimpleWorkbookFile Create(SimpleWorkbookFileOptions options, IDesignTimeExcelProcessInitializer excelInitializer)
        {
            options = options ?? throw new ArgumentNullException(nameof(options));

            CheckIfFilePathIsValid(options.FilePath, options.ConnectionType);

            ISimpleWorkbookFile ret;
            if (options.ConnectionType == WorkbookFileConnectionType.XmlWithInteropFallback)
            {     // Excel may be opened, but it still may be not in edit mode (which means it is saved on disk)
                // An open file may hold unsaved edits, so it is read through interop to see the
                // live state.
                if (excelInitializer.IsExcelFileOpened(options.FilePath))
                {
                    // Excel is opened and in edit mode (not saved) or it might be not opened => create interop object
                    //Excel may still have some unsaved changes
                    //That being the case we open it as an interop workbook file instead.
                    try
                    {
                        ret = new InteropWorkbookFile(options, excelInitializer);
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError($"Autocomplete - Opening Excel file as XML failed. Trying to open with interop. {Environment.NewLine}{ex}");
                        // If interop fails, falls back to reading the file from disk, itself
                        // falling back to interop.
                        ret = ConnectToFile(options, excelInitializer);
                    }
                }
                else
                {
                    // Excel is closed - not in edit mode => open it with OpenXml
                    return ConnectToFile(options, excelInitializer);
                }
            }
            else if (options.ConnectionType == WorkbookFileConnectionType.InteropOnly)
            {
                ret = new InteropWorkbookFile(options, excelInitializer);
            }
            else
            {
                ret = new OpenXmlWorkbookFile(options);
            }

            return ret;
        }

        private static ISimpleWorkbookFile ConnectToFile(SimpleWorkbookFileOptions options, IDesignTimeExcelProcessInitializer excelInitializer)
        {
            try
            {
                return new OpenXmlWorkbookFile(options);
            }
            catch
            {
                // Any OpenXml failure, e.g. an unsupported or locked file, retries through
                // interop; an interop failure then propagates.
                return new InteropWorkbookFile(options, excelInitializer);
            }
        }

        private static void CheckIfFilePathIsValid(string filePath, WorkbookFileConnectionType connectionType)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentException(Activities.Design.Properties.UiPath_Excel_Activities_Design.Exception_ExcelDataSourceNoPathSpecified);
            }

            // Extension checks apply only to local files; non-local paths are only checked for a
            // valid HTTP link.
            if (filePath.IsLocalExcelFile())
            {
                filePath = Path.GetFullPath(filePath);
                if (!IsFileTypeSupported(filePath, connectionType))
                {
                    throw new NotSupportedException(Activities.Design.Properties.UiPath_Excel_Activities_Design.AutocompleNotSupportedForThisFileType);
                }
            }
            else
            {
                // if excel file does not exists
                // check if connection type works
                // if the link is a remote one
                if (connectionType == WorkbookFileConnectionType.XmlOnly || !ActivityArgumentHelper.IsValidHttpLink(filePath))
                {
                    throw new NotSupportedException(Activities.Design.Properties.UiPath_Excel_Activities_Design.OpenXml_OnlyLocalFilesSupported);
                }
            }
        }

        /// <summary>
        /// Checks weather the extension of the file is supported by excel
        /// or the connection type
        /// </summary>
        private static bool IsFileTypeSupported(string filePath, WorkbookFileConnectionType connectionType)
        {
            var extension = Path.GetExtension(filePath);
            var supportedExtensions = GetSupportedExtensionsFor(connectionType);
            return supportedExtensions.Any(e => e.Equals(extension, StringComparison.OrdinalIgnoreCase));
        }

        private static IEnumerable<string> GetSupportedExtensionsFor(WorkbookFileConnectionType connectionType)
        {
            switch (connectionType)
            {
                case WorkbookFileConnectionType.XmlWithInteropFallback:
                    // Concat repeats .xlsx and .xlsm; duplicates do no harm since only Any is
                    // used.
                    return _excelSupportedExtensions.Concat(_xmlSupportedExtensions);

                case WorkbookFileConnectionType.InteropOnly:
                    return _excelSupportedExtensions;

                case WorkbookFileConnectionType.XmlOnly:
                    return _xmlSupportedExtensions;

                default:
                    // An unknown connection type supports no extension, so any local file is
                    // rejected.
                    return Enumerable.Empty<string>();
            }
        }
        #endregion
    }
}
