namespace UiPath.Semantic.Activities.Enums;

/// <summary>
/// Copy is the default value.
/// </summary>
internal enum Operation
{
    Copy,
    Paste
}
