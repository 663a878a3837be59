using UiPath.Shared;

using LocalizationResources = UiPath.Studio.Plugin.Workflow.CodeAnalysis.LocalizationResources.strings;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis;

/// <summary>
/// Condition logical operator enumeration
/// </summary>
public enum LogicalOperator
{
    /// <summary>
    /// And
    /// </summary>
    [LocalizedDescription(nameof(LocalizationResources.ConditionBuilderAnd), typeof(LocalizationResources))]
    And,

    /// <summary>
    /// Or
    /// </summary>
    [LocalizedDescription(nameof(LocalizationResources.ConditionBuilderOr), typeof(LocalizationResources))]
    Or
}
