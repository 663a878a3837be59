namespace UiPath.Semantic.Activities.Enums;

/// <summary>
/// How a part of a document is addressed: by page, by sheet, or by an Excel range.
/// </summary>
internal enum RangeType
{
    Page,
    Sheet,
    Excel
}
