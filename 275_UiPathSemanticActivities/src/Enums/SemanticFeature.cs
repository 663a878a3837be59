namespace UiPath.Semantic.Activities.Enums;

/// <summary>
/// The features whose operations the semantic server counts against the user's units.
/// </summary>
internal enum SemanticFeature
{
    IntegratedAgent
}
