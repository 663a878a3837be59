/*
 * Obtains Excel Application objects and checks an instance's major version. An instance is either
 * attached from the one registered as active or started new. Version checks parse the text before
 * the first dot of Application.Version and compare it with the OfficeMajorVersions constants.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using UiPath.Excel.Helpers.ExcelAttach;
using UiPath.Excel.Properties;
using DM = System.Diagnostics;

namespace UiPath.Excel.Helpers
{
    internal static class ExcelHelpers
    {
        /// <summary>
        /// Gets the active Excel instance from the running object table. On any failure, an
        /// Application already obtained is released and the exception is rethrown. Reading
        /// Workbooks and SheetsInNewWorkbook logs both values and fails early if the instance does
        /// not respond.
        /// </summary>
        public static Application AttachToOpenExcel()
        {
            Application excelApp = null;
            Workbooks workbooks = null;
            try
            {
                excelApp = ((Application) Marshal.GetActiveObject("Excel.Application"));
                workbooks = excelApp.Workbooks;
                Trace.TraceInformation($"SheetsInNewWorkbook: {excelApp.SheetsInNewWorkbook}, count: {workbooks.Count}");
                Marshal.ReleaseComObject(workbooks);
            }
            catch (Exception)
            {
                if (excelApp != null)
                {
                    Marshal.ReleaseComObject(excelApp);
                }
                throw;
            }
            return excelApp;
        }

        /// <summary>
        /// Automation creates the COM class directly. Any other start method launches a process and
        /// waits SecondsToWait, converted to milliseconds, for example 30 becomes 30000.
        /// </summary>
        public static Application StartNewApplication(ExcelStartOptions options)
        {
            if (options.StartMethod == ExcelStartMethod.Automation)
            {
                return GetNewComApplication();
            }

            return ExcelProcessStarter.GetNewExcelApplication(options.SecondsToWait * 1000);
        }

        public static bool IsOffice2010OrNewer(Application excelApp)
        {
            return IsVersionAtLeast(excelApp, OfficeMajorVersions.Office2010);
        }

        public static bool IsOffice2010OrOlder(Application excelApp)
        {
            return IsVersionAtMost(excelApp, OfficeMajorVersions.Office2010);
        }

        private static Application GetNewComApplication()
        {
            Application excelApp = null;
            try
            {
                var excelType = Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046"));
                excelApp = (Application)Activator.CreateInstance(excelType);
                // A new automation instance gets one sheet per new workbook, and has alerts and
                // link-update prompts turned off.
                excelApp.SheetsInNewWorkbook = 1;
                excelApp.DisplayAlerts = false;
                excelApp.AskToUpdateLinks = false;
            }
            catch (Exception e)
            {
                if (excelApp != null)
                {
                    Marshal.ReleaseComObject(excelApp);
                }
                DM.Trace.TraceWarning(e.ToString());
                throw new Exception(UiPath_Excel.ExcelNotInstalled, e);
            }

            return excelApp;
        }


        /// <summary>
        /// Never returns false: a null Version or an unparsable prefix throws ExcelException.
        /// Example: "16.0" gives the prefix "16" and version 16; "14" has no dot, so the whole
        /// string is used.
        /// </summary>
        private static bool TryGetMajorVersion(Application excelApp, out int version)
        {
            version = -1;
            var excelVersion = excelApp.Version;
            if (excelVersion == null)
            {
                throw new ExcelException("Could not determine Microsoft Excel version");
            }

            var indexOfPoint = excelVersion.IndexOf('.');
            if (indexOfPoint < 0)
                indexOfPoint = excelVersion.Length;

            excelVersion = excelVersion.Substring(0, indexOfPoint);
            if (int.TryParse(excelVersion, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.GetCultureInfo("en-US"), out int parsedInt))
            {
                version = parsedInt;
                return true;
            }

            throw new ExcelException("Could not parse Microsoft Excel version: $" + excelVersion);
        }

        /// <summary>
        /// Example: version 16 checked against Office2010 (14) gives 16 &gt;= 14, which is true.
        /// </summary>
        private static bool IsVersionAtLeast(Application excelApp, int excelMajorVersion)
        {
            if(!TryGetMajorVersion(excelApp, out int version))
            {
                return false;
            }

            return version >= excelMajorVersion;
        }

        private static bool IsVersionAtMost(Application excelApp, int excelMajorVersion)
        {
            if (!TryGetMajorVersion(excelApp, out int version))
            {
                return false;
            }

            return version <= excelMajorVersion;
        }

        /// <summary>
        /// Major version numbers compared against the integer parsed before the first dot of
        /// Application.Version.
        /// </summary>
        internal static class OfficeMajorVersions
        {
            public const int Office97 = 7;
            public const int Office98 = 8;
            public const int OfficeXP = 10;
            public const int Office2003 = 11;
            public const int Office2007 = 12;
            public const int Office2010 = 14;
            public const int Office2013 = 15;
            public const int Office2016 = 16;
        }
    }
}
