namespace UiPath.Semantic.Activities.Enums;

/// <summary>
/// The outcome of pasting a schema matching: pasted, failed, or nothing changed in the destination.
/// </summary>
internal enum SchemaExecutionResultCode
{
    Success,
    Failure,
    NoChange
}
