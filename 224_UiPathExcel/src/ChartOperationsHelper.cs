using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Web;
using Microsoft.Office.Interop.Excel;
using UiPath.Excel.Properties;
using UiPath.Shared;


namespace UiPath.Excel
{
    /// <summary>
    ///  Helper class meant for providing assistance methods for Charts.
    /// </summary>
    internal static class ChartOperationsHelper
    {
        /// <summary>
        ///  List of supported image formats (also serves as a priority list).
        /// </summary>
        private static readonly string[] _compatibleImageExtensions = { ".png", ".jpg", ".jpeg" };


        /// <summary>
        ///  Validates an image.
        /// </summary>
        /// <param name="filePath">Path to the image file.</param>
        /// <returns>True for a supported image format file, false otherwise.</returns>
        private static bool IsCompatibleImageFile(string filePath)
        {
            // Null, empty or whitespace-only paths are never treated as compatible images.
            if (string.IsNullOrWhiteSpace(filePath))
                return false;

            // The match ignores case and surrounding whitespace, so " Chart.PNG " counts as a png
            // file.
            var path = filePath.ToLower().Trim();
            return _compatibleImageExtensions.Any(e => path.EndsWith(e));
        }

        /// <summary>
        ///  Searches for a supported image format.
        /// </summary>
        /// <param name="filePath">Path to the original image.</param>
        /// <returns>An image with a supported format if any (in our priority order, declared in _compatibleImageExtensions).</returns>
        public static string GetSanitizedImagePath(string filePath)
        {
            // Rejects a missing path before any path check runs, so later steps can assume text is
            // present.
            if (string.IsNullOrWhiteSpace(filePath)) throw new ArgumentException(Excel.Properties.UiPath_Excel.ChartOperations_ImageFilePathIsNullOrEmpty);

            // An InvalidOperationException from the local-file check is reported as the same
            // invalid-path ArgumentException, so callers see a single failure type.
            try
            {
                if (filePath.IsPathLocalOfficeFile() is false) throw new ArgumentException(string.Format(Excel.Properties.UiPath_Excel.ChartOperations_ImageFilePathIsInvalid, filePath));
            }
            catch (InvalidOperationException)
            {
                throw new ArgumentException(string.Format(Excel.Properties.UiPath_Excel.ChartOperations_ImageFilePathIsInvalid, filePath));
            }

            // A path that already ends in a supported extension is returned unchanged, including
            // its original casing and whitespace.
            if (IsCompatibleImageFile(filePath)) return filePath;

            // Any other path gets the first extension in the priority list appended, so
            // "C:\out\chart" becomes "C:\out\chart.png" and "chart.bmp" becomes "chart.bmp.png".
            return filePath.Trim() + _compatibleImageExtensions[0];
        }
    }
}
