/*
 * Converts raw model output into client types: table index lists into CvTableData, category
 * strings into VisionCategoryType, integer codes into confidence types, and normalized box tensors
 * into pixel rectangles. The service's response parser calls these helpers while it builds a
 * DetectControlsResponse from a prediction.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace UiPath.CV.Client
{
    internal class CvResponseConverters
    {
        internal static CvTableData ModelTableToCvTable(List<List<int>> table,
            List<List<string>> tableData = null)
        {
            // Only the first two inner lists of table are used, so table must hold at least two
            // entries.
            return new CvTableData(table[0], table[1], tableData);
        }

        internal static VisionCategoryType ToVisionCategoryType(string value)
        {
            // The parse ignores case, and any string that does not parse, null included, falls
            // back to Others.
            return Enum.TryParse(value, true, out VisionCategoryType licenseError) ? licenseError : VisionCategoryType.Others;
        }

        internal static VisionConfidenceType ToConfidenceType(int value)
        {
            switch (value)
            {
                case 1:
                    return VisionConfidenceType.Runtime;
                case 2:
                    return VisionConfidenceType.DesignTime;
                default:
                    return VisionConfidenceType.Ignore;
            }
        }

        /// <summary>
        /// Each raw row is read as [top, left, bottom, right] fractions of the image. For example,
        /// [0.1, 0.2, 0.5, 0.6] on a 1000x500 image gives x=200, y=50, w=400, h=200.
        /// </summary>
        internal static int[,] ConvertBoxesTensorToXYWH(List<List<float>> rawValues, Size imageSize)
        {
            var resultBoxes = new int[rawValues.Count, 4];
            for (var i = 0; i < rawValues.Count; i++)
            {
                resultBoxes[i, 0] = Convert.ToInt32(rawValues[i][1] * imageSize.Width);
                resultBoxes[i, 1] = Convert.ToInt32(rawValues[i][0] * imageSize.Height);

                resultBoxes[i, 2] = Convert.ToInt32((rawValues[i][3] - rawValues[i][1]) * imageSize.Width);
                resultBoxes[i, 3] = Convert.ToInt32((rawValues[i][2] - rawValues[i][0]) * imageSize.Height);
            }

            return resultBoxes;
        }
    }
}
