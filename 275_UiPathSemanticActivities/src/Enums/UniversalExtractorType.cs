namespace UiPath.Semantic.Activities.Enums;

/// <summary>
/// The kind of universal extractor a detection runs with.
/// </summary>
internal enum UniversalExtractorType
{
    Generic
}
