/*
 * Wraps the shared SharePoint URL sanitizer for Excel, passing Excel as the application type along
 * with Excel's own messages for a bad URL and an unsupported HTML path.
 */
using System;
using UiPath.Excel.Properties;
using UiPath.Shared;

namespace UiPath.Excel.Extensions
{
    internal static class PathExtensions
    {
        public static string SanitizeExcelSharePointUrl(this string path)
        {
            try
            {
                return path.SanitizeSharePointUrl(
                    Shared.OfficeApplicationType.Excel,
                    UiPath_Excel.Url_Bad_Format,
                    UiPath_Excel.SharepointHtmlPathNotSupported
                );
            }
            catch (Exception e)
            {
                // Whatever the shared helper throws is rethrown wrapped in ExcelException, so
                // callers of this method receive that one type.
                throw new ExcelException(e);
            }
        }
    }
}
