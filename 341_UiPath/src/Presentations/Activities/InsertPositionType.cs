/*
 * Where a new slide goes: at a given index, at the beginning or at the end, each with a localized
 * name.
 */
namespace UiPath.Presentations.Activities;

public enum InsertPositionType
{
    [LocalizedDisplayName(nameof(Resources.InsertSlide_InsertAtIndex))]
    SpecifiedIndex,
    [LocalizedDisplayName(nameof(Resources.InsertSlide_InsertAtStart))]
    Beginning,
    [LocalizedDisplayName(nameof(Resources.InsertSlide_InsertAtEnd))]
    End
}
