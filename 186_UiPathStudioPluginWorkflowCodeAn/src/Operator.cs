using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis;

/// <summary>
/// Condition operator enumeration
/// </summary>
public enum Operator
{
    /// <summary>
    /// Greater than
    /// </summary>
    [LocalizedDescription(nameof(LocalizationResources.strings.ConditionBuilderGreaterThan), typeof(LocalizationResources.strings))]
    GreaterThan,

    /// <summary>
    /// Greater than or equal
    /// </summary>
    [LocalizedDescription(nameof(LocalizationResources.strings.ConditionBuilderGreaterThanOrEqual), typeof(LocalizationResources.strings))]
    GreaterThanOrEqual,

    /// <summary>
    /// Less than
    /// </summary>
    [LocalizedDescription(nameof(LocalizationResources.strings.ConditionBuilderLessThan), typeof(LocalizationResources.strings))]
    LessThan,

    /// <summary>
    /// Less than or equal
    /// </summary>
    [LocalizedDescription(nameof(LocalizationResources.strings.ConditionBuilderLessThanOrEqual), typeof(LocalizationResources.strings))]
    LessThanOrEqual,

    /// <summary>
    /// Equals
    /// </summary>
    [LocalizedDescription(nameof(LocalizationResources.strings.ConditionBuilderEquals), typeof(LocalizationResources.strings))]
    Equals,

    /// <summary>
    /// Not equals
    /// </summary>
    [LocalizedDescription(nameof(LocalizationResources.strings.ConditionBuilderNotEquals), typeof(LocalizationResources.strings))]
    NotEquals,

    /// <summary>
    /// Is Empty
    /// </summary>
    [LeftOnlyOperator]
    [LocalizedDescription(nameof(LocalizationResources.strings.ConditionBuilderIsEmpty), typeof(LocalizationResources.strings))]
    IsEmpty,

    /// <summary>
    /// Is Not Empty
    /// </summary>
    [LeftOnlyOperator]
    [LocalizedDescription(nameof(LocalizationResources.strings.ConditionBuilderIsNotEmpty), typeof(LocalizationResources.strings))]
    IsNotEmpty,

    /// <summary>
    /// Is True
    /// </summary>
    [LeftOnlyOperator]
    [LocalizedDescription(nameof(LocalizationResources.strings.ConditionBuilderIsTrue), typeof(LocalizationResources.strings))]
    IsTrue,

    /// <summary>
    /// Is False
    /// </summary>
    [LeftOnlyOperator]
    [LocalizedDescription(nameof(LocalizationResources.strings.ConditionBuilderIsFalse), typeof(LocalizationResources.strings))]
    IsFalse,

    /// <summary>
    /// Starts with
    /// </summary>
    [LocalizedDescription(nameof(LocalizationResources.strings.ConditionBuilderStartsWith), typeof(LocalizationResources.strings))]
    StartsWith,

    /// <summary>
    /// Ends with
    /// </summary>
    [LocalizedDescription(nameof(LocalizationResources.strings.ConditionBuilderEndsWith), typeof(LocalizationResources.strings))]
    EndsWith,

    /// <summary>
    /// Contains
    /// </summary>
    [LocalizedDescription(nameof(LocalizationResources.strings.ConditionBuilderContains), typeof(LocalizationResources.strings))]
    Contains,

    /// <summary>
    /// Is Numeric
    /// </summary>
    [LeftOnlyOperator]
    [LocalizedDescription(nameof(LocalizationResources.strings.ConditionBuilderIsNumeric), typeof(LocalizationResources.strings))]
    IsNumeric,

    /// <summary>
    /// Is Not Numeric
    /// </summary>
    [LeftOnlyOperator]
    [LocalizedDescription(nameof(LocalizationResources.strings.ConditionBuilderIsNotNumeric), typeof(LocalizationResources.strings))]
    IsNotNumeric,

    /// <summary>
    /// A blank row: no operator chosen yet
    /// </summary>
    EmptyString,

    /// <summary>
    /// Type tests of the left operand
    /// </summary>
    [LeftOnlyOperator]
    IsArray,

    [LeftOnlyOperator]
    IsDateTime,

    [LeftOnlyOperator]
    IsDictionary,

    [LeftOnlyOperator]
    IsNumericValue,

    [LeftOnlyOperator]
    IsNumber,

    [LeftOnlyOperator]
    IsString
}
