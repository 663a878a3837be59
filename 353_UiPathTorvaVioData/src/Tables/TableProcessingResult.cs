using Newtonsoft.Json;
using System.Collections.Immutable;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Data.Tables
{
    /// <summary>
    /// Holds information about the layout of an identified table.
    ///
    /// The structure of the table is given by presenting its rows and columns. The rows encode
    /// the Y coordinates of the horizontal separators between rows in the table, also including
    /// the top and bottom borders of the table. The same principle applies to the columns.
    ///
    /// By storing the actual border coordinates, we can represent tables that appear distorted
    /// due to the scan quality or picture being taken at an angle.
    ///
    /// Given a segmentation sheet (the output of the table segmentation layer) and the original
    /// TokenizedDocument of a page, you can obtain the tokens of each individual cell by using
    /// the <see cref="TableExtensions.GetCellTokens"/> method.
    /// </summary>
    internal struct TableProcessingResult
    {
        /// <summary>
        /// The Y coordinates of the borders of the horizontal segments (rows) in a table. Including
        /// the top and bottom borders.
        /// </summary>
        public readonly ImmutableArray<int> Rows;

        /// <summary>
        /// The X coordinates of the borders of the vertical segments (columns) in a table. Including
        /// the left and right borders.
        /// </summary>
        public readonly ImmutableArray<int> Columns;

        /// <summary>
        /// Confidence score signifying how sure the ML model is that this region of the document represents an actual table.
        /// </summary>
        public readonly float Confidence;

        /// <summary>
        /// Rotation of the table as detected; it is serialized, unlike TableArea.
        /// </summary>
        public readonly Rotation Rotation;

        /// <summary>
        /// Excluded from JSON because the constructor always rebuilds it from Rows and Columns.
        /// </summary>
        [JsonIgnore]
        public readonly Box TableArea;

        /// <summary>
        /// Creates a new instance of <see cref="TableProcessingResult"/>.
        /// </summary>
        public TableProcessingResult(ImmutableArray<int> rows, ImmutableArray<int> columns, float confidence, Rotation rotation)
        {
            // At least one border on each axis is required so First and Last below succeed.
            Check.Condition(columns.Length > 0, "Columns should be non-empty");
            Check.Condition(rows.Length > 0, "Rows should be non-empty");

            Rows = rows;
            Columns = columns;
            Confidence = confidence;

            TableArea = GetTableArea(rows, columns);
            Rotation = rotation;
        }

        // The area that contains all token inside the table
        private static Box GetTableArea(ImmutableArray<int> rows, ImmutableArray<int> columns)
        {
            // Assumes borders are sorted ascending; e.g. rows 10,40,90 and columns 5,60 give
            // height 80 and width 55.
            var top = rows.First();
            var left = columns.First();
            var width = columns.Last() - left;
            var height = rows.Last() - top;

            // Unchecked creation allows zero size when only one border exists on an axis.
            return Box.CreateUnchecked(top, left, width, height);
        }
    }
}
