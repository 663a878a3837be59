/*
 * Wraps shared path helpers so that every failure surfaces as ExcelException. The local-file check
 * puts the offending path into the message, and SharePoint URL sanitizing passes the Excel
 * application type and Excel-specific error messages.
 */
using System;
using UiPath.Excel.Properties;
using UiPath.Shared;

namespace UiPath.Excel.Helpers
{
    internal static class PathExtensions
    {
        public static bool IsLocalExcelFile(this string path)
        {
            try
            {
               return path.IsPathLocalOfficeFile();
            }
            catch (Exception ex)
            {
                throw new ExcelException(string.Format(UiPath_Excel.PathName_BadFormatTemplate, path), ex);
            }
        }

        public static string SanitizeExcelSharePointUrl(this string path)
        {
            try
            {
                return path.SanitizeSharePointUrl(OfficeApplicationType.Excel, UiPath_Excel.Url_Bad_Format, UiPath_Excel.SharepointHtmlPathNotSupported);
            }
            catch (Exception ex)
            {
                throw new ExcelException(ex);
            }
        }
    }
}
