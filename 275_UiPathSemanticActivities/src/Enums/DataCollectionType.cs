namespace UiPath.Semantic.Activities.Enums;

/// <summary>
/// What a collected data upload holds: the source or destination schema, their data, or the matching of the two.
/// </summary>
internal enum DataCollectionType
{
    Unknown,
    Source,
    Destination,
    SourceData,
    DestinationData,
    SourceDestinationMatching
}
