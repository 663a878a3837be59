/*
 * Holds the key strings for editor command icons as compile-time constants, which are inlined into
 * callers. The attribute keeps the class out of coverage figures.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows;

[ExcludeFromCodeCoverage]
internal static class CodedWorkflowIcons
{
    public const string CopyIcon = "CopyIcon";
    public const string CutIcon = "CutIcon";
    public const string PasteIcon = "PasteIcon";

    public const string QuickActionsIcon = "QuickActionsIcon";
    /// <summary>
    /// The key strings do not always match the constant names: this one is "StudioDeleteIcon", and
    /// FindAllReferencesIcon is "SearchIcon".
    /// </summary>
    public const string DeleteIcon = "StudioDeleteIcon";

    public const string GoToDefinitionIcon = "GoToDefinitionIcon";
    public const string FindAllReferencesIcon = "SearchIcon";
    public const string GenerateCode = "AutopilotSubmitIcon";
}
