/*
 * Copy, paste and mapper actions a user can trigger, including background and region variants; the
 * CA1069 duplicate-value warning is switched off around it.
 */
namespace UiPath.Semantic.Activities.Enums;

#pragma warning disable CA1069
internal enum ExecuteOperationAction
{
    Copy,
    CopyRegion,
    CopyExtractTable,
    Paste,
    PasteWithMapper,
    FixInMapper,
    OpenMapper,
    Source,
    AlwaysCopy,
    BackgroundCopy,
    BackgroundAlwaysCopy,
    SelectSubregion,
    DestinationDirectly,
    DestinationWithMapper,
    ExtractTable,
    RegionSelection
}
#pragma warning restore
