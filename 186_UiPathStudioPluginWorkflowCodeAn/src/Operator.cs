using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.CodeAnalysis;

using LocalizationResources = UiPath.Studio.Plugin.Workflow.CodeAnalysis.LocalizationResources.strings;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis;

/// <summary>
/// Condition operator enumeration
/// </summary>
public enum Operator
{
    /// <summary>
    /// Greater than
    /// </summary>
    [LocalizedDescription(nameof(LocalizationResources.ConditionBuilderGreaterThan), typeof(LocalizationResources))]
    GreaterThan,

    /// <summary>
    /// Greater than or equal
    /// </summary>
    [LocalizedDescription(nameof(LocalizationResources.ConditionBuilderGreaterThanOrEqual), typeof(LocalizationResources))]
    GreaterThanOrEqual,

    /// <summary>
    /// Less than
    /// </summary>
    [LocalizedDescription(nameof(LocalizationResources.ConditionBuilderLessThan), typeof(LocalizationResources))]
    LessThan,

    /// <summary>
    /// Less than or equal
    /// </summary>
    [LocalizedDescription(nameof(LocalizationResources.ConditionBuilderLessThanOrEqual), typeof(LocalizationResources))]
    LessThanOrEqual,

    /// <summary>
    /// Equals
    /// </summary>
    [LocalizedDescription(nameof(LocalizationResources.ConditionBuilderEquals), typeof(LocalizationResources))]
    Equals,

    /// <summary>
    /// Not equals
    /// </summary>
    [LocalizedDescription(nameof(LocalizationResources.ConditionBuilderNotEquals), typeof(LocalizationResources))]
    NotEquals,

    /// <summary>
    /// Is Empty
    /// </summary>
    [LeftOnlyOperator]
    [LocalizedDescription(nameof(LocalizationResources.ConditionBuilderIsEmpty), typeof(LocalizationResources))]
    IsEmpty,

    /// <summary>
    /// Is Not Empty
    /// </summary>
    [LeftOnlyOperator]
    [LocalizedDescription(nameof(LocalizationResources.ConditionBuilderIsNotEmpty), typeof(LocalizationResources))]
    IsNotEmpty,

    /// <summary>
    /// Is True
    /// </summary>
    [LeftOnlyOperator]
    [LocalizedDescription(nameof(LocalizationResources.ConditionBuilderIsTrue), typeof(LocalizationResources))]
    IsTrue,

    /// <summary>
    /// Is False
    /// </summary>
    [LeftOnlyOperator]
    [LocalizedDescription(nameof(LocalizationResources.ConditionBuilderIsFalse), typeof(LocalizationResources))]
    IsFalse,

    /// <summary>
    /// Starts with
    /// </summary>
    [LocalizedDescription(nameof(LocalizationResources.ConditionBuilderStartsWith), typeof(LocalizationResources))]
    StartsWith,

    /// <summary>
    /// Ends with
    /// </summary>
    [LocalizedDescription(nameof(LocalizationResources.ConditionBuilderEndsWith), typeof(LocalizationResources))]
    EndsWith,

    /// <summary>
    /// Contains
    /// </summary>
    [LocalizedDescription(nameof(LocalizationResources.ConditionBuilderContains), typeof(LocalizationResources))]
    Contains,

    /// <summary>
    /// Is Numeric
    /// </summary>
    [LeftOnlyOperator]
    [LocalizedDescription(nameof(LocalizationResources.ConditionBuilderIsNumeric), typeof(LocalizationResources))]
    IsNumeric,

    /// <summary>
    /// Is Not Numeric
    /// </summary>
    [LeftOnlyOperator]
    [LocalizedDescription(nameof(LocalizationResources.ConditionBuilderIsNotNumeric), typeof(LocalizationResources))]
    IsNotNumeric
}
