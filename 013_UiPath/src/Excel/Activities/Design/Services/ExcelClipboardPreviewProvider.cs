/*
 * Supplies a preview for clipboard expressions. When the raw text is exactly
 * ExcelClipboardX.Value, optionally followed by .ToString or .ToString(), it returns a fixed
 * generic text and the clipboard icon; any other text, or a null expression, gives null.
 */
using System.Linq;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Excel.Activities.Design.Properties;

namespace UiPath.Excel.Activities.Design.Services;

internal class ExcelClipboardPreviewProvider : ExpressionPreviewProvider
{
    private static readonly string[] RecognizedMembers =
    {
        "Value"
    };

    private const string ClipboardXClassName = "ExcelClipboardX";

    internal const string GenericClipboardIcon = "ClipboardGenericIcon";

    public override ExpressionPreview GetPreviewFor(UiPathExpression expression)
    {
        if (expression == null)
        {
            return null;
        }

        // This is exact string equality, so differences in spacing or casing, such as
        // "ExcelClipboardX.Value.ToString( )", do not match.
        if (RecognizedMembers.Any(c =>
                expression.RawExpression == $"{ClipboardXClassName}.{c}" ||
                    expression.RawExpression == $"{ClipboardXClassName}.{c}.ToString" || expression.RawExpression == $"{ClipboardXClassName}.{c}.ToString()"))
        {
            return new ExcelExpressionPreviewResult
            {
                Preview = UiPath_Excel_Activities_Design.Clipboard_GenericText,
                IconBrushUri = ExcelIconsMapper.GetUriForIcon(GenericClipboardIcon)
            };
        }

        return null;
    }
}
