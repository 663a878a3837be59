/*
 * Lists the slide content changes that can be chosen, each labelled by a localized display name
 * taken from a resource key.
 */
namespace UiPath.Presentations.Activities;

public enum FormatSlideContentModificationType
{
    [LocalizedDisplayName(nameof(Resources.FormatSlideContent_ZIndexModification))]
    ZIndex,

    [LocalizedDisplayName(nameof(Resources.FormatSlideContent_FontSizeModification))]
    FontSize,

    [LocalizedDisplayName(nameof(Resources.FormatSlideContent_ChangeShapeName))]
    ChangeShapeName
}
