/*
 * Holds the state names as strings, matching the string names that
 * IExecutorDefinitionBuilder.State and ExecuteAsync take. Each constant equals its own identifier
 * through nameof, so Init holds "Init", and renaming a constant changes its value.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Semantic.Activities.Execution;

/// <summary>
/// Contains the list of possible execution states.
/// </summary>
[SuppressMessage("ReSharper", "InconsistentNaming")]
internal static class ExecutionStates
{
    public const string Init = nameof(Init);
    public const string InputDetected = nameof(InputDetected);
    public const string DatepickerDetected = nameof(DatepickerDetected);
    public const string CheckboxDetected = nameof(CheckboxDetected);
    public const string RadioButtonDetected = nameof(RadioButtonDetected);
    public const string DropdownDetected = nameof(DropdownDetected);
    public const string Failed = nameof(Failed);
    public const string Success = nameof(Success);
}
