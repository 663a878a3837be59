/*
 * Holds the alignment choices edited in the format dialog and copies them to and from an
 * AlignmentOptions value. A null source gives general horizontal alignment, bottom vertical
 * alignment and no wrapping.
 */
namespace UiPath.Excel.Activities.Design.Business
{
    public class AlignmentOptionsViewModel
    {
        public ExcelRangeHorizontalAlignment HorizontalAlignment { get; set; }
        public ExcelRangeVerticalAlignment VerticalAlignment { get; set; }
        public bool WrapText { get; set; }

        /// <summary>
        /// Builds a new object on each call, so edits made to this view model afterwards do not
        /// reach a value that was already saved.
        /// </summary>
        internal AlignmentOptions ToAlignmentOptions()
        {
            return new AlignmentOptions
            {
                HorizontalAlignment = HorizontalAlignment,
                VerticalAlignment = VerticalAlignment,
                WrapText = WrapText
            };
        }

        internal static AlignmentOptionsViewModel FromAlignmentOptions(AlignmentOptions alignmentOptions)
        {
            return new AlignmentOptionsViewModel
            {
                HorizontalAlignment = alignmentOptions?.HorizontalAlignment ?? ExcelRangeHorizontalAlignment.xlHAlignGeneral,
                VerticalAlignment = alignmentOptions?.VerticalAlignment ?? ExcelRangeVerticalAlignment.xlVAlignBottom,
                WrapText = alignmentOptions?.WrapText ?? false
            };
        }
    }
}
