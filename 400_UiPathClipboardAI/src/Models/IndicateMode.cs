namespace UiPath.ClipboardAI.Models;

/// <summary>
/// What an indication is for: a plain copy or paste, extracting a table, selecting a region, the
/// last destination again, or a destination that the integration asked for.
/// </summary>
internal enum IndicateMode
{
    Default,
    ExtractData,
    RegionSelect,
    PreviousDestination,
    IntegratedDestination
}
