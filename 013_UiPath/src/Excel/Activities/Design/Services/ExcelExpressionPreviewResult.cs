/*
 * Mutable preview result whose text and icon URI are filled in by the Excel preview provider.
 */
using UiPath.Activities.Contracts.CodeAnalysis;

namespace UiPath.Excel.Activities.Design.Services
{
    internal class ExcelExpressionPreviewResult : ExpressionPreview
    {
        public override string Preview { get; set; }

        public override string IconBrushUri { get; set; }
    }
}
