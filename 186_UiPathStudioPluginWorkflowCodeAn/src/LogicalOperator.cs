using UiPath.Shared;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis;

/// <summary>
/// Condition logical operator enumeration
/// </summary>
public enum LogicalOperator
{
    /// <summary>
    /// And
    /// </summary>
    [LocalizedDescription(nameof(LocalizationResources.strings.ConditionBuilderAnd), typeof(LocalizationResources.strings))]
    And,

    /// <summary>
    /// Or
    /// </summary>
    [LocalizedDescription(nameof(LocalizationResources.strings.ConditionBuilderOr), typeof(LocalizationResources.strings))]
    Or,

    /// <summary>
    /// A group with no condition yet (an empty expression): it holds whatever its one blank row gives.
    /// </summary>
    AlwaysTrue
}
