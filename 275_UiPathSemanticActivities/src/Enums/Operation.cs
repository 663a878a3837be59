namespace UiPath.Semantic.Activities.Enums;

/// <summary>
/// Copy is the default value.
/// </summary>
internal enum Operation
{
    Copy,
    Paste,

    // The same operations under the names of the side they indicate.
    Source = Copy,
    Destination = Paste
}
