/*
 * Mirrors FormatSlideContentModificationType, with ZOrder in place of ZIndex, and uses the same
 * localized display-name resource keys.
 */
namespace UiPath.Presentations.Activities;

public enum PptDocumentSlideContentModificationType
{
    [LocalizedDisplayName(nameof(Resources.FormatSlideContent_ZIndexModification))]
    ZOrder, 

    [LocalizedDisplayName(nameof(Resources.FormatSlideContent_FontSizeModification))]
    FontSize,

    [LocalizedDisplayName(nameof(Resources.FormatSlideContent_ChangeShapeName))]
    ChangeShapeName
}
