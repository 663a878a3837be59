namespace UiPath.Semantic.Activities.Execution.Engine.Models;

/// <summary>
/// What the execution of one field did: how often it was tried again and what it found on the target.
/// </summary>
internal class FieldExecutionResult
{
    public int RetryCount { get; set; }

    public FieldExecutionValue TargetValue { get; set; } = new FieldExecutionValue();
}

/// <summary>
/// The value a field execution met on the target, and the state of the target field.
/// </summary>
internal class FieldExecutionValue
{
    public FieldState FieldState { get; set; }

    public string Value { get; set; }
}

/// <summary>
/// The state of a target field when it was executed.
/// </summary>
internal enum FieldState
{
    Success,
    InactiveTarget,
    TargetNotFound,
    NullValue
}
