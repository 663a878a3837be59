namespace UiPath.Semantic.Activities.Enums;

/// <summary>
/// Applications that have an integration of their own.
/// </summary>
internal enum SpecializedApp
{
    None,
    Excel,
    Word,
    PowerPoint
}
