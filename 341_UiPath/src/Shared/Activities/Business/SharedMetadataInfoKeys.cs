/*
 * Two groups of string keys: lowercase names for UI automation provider entries, and metadata keys
 * whose values equal their own identifiers.
 */
namespace UiPath.Shared.Activities.Business;

internal static class UiAutomationProviderKeys
{
    /// <summary>
    /// These are lowercase literals, so their values do not follow the constant names.
    /// </summary>
    public const string Hwnd = "hwnd";
    public const string Pid = "pid";
    public const string Error = "error";
    public const string Info = "info";
}

internal static class SharedMetadataInfoKeys
{
    /// <summary>
    /// Each value comes from nameof, so renaming a constant changes the key string it produces.
    /// </summary>
    public const string RealType = nameof(RealType);
    public const string Include = nameof(Include);
    public const string Exclude = nameof(Exclude);
    public const string DependsOn = nameof(DependsOn);
    public const string UIAutomationHost = nameof(UIAutomationHost);
    public const string UIAutomationProvider = nameof(UIAutomationProvider);
    public const string UIAutomationProcessNames = nameof(UIAutomationProcessNames);
    public const string UIAutomationHostIdentifier = nameof(UIAutomationHostIdentifier);
    public const string IsLinkedToActivityGenericTypeArgument = nameof(IsLinkedToActivityGenericTypeArgument);
    public const string IsAutoFillTarget = nameof(IsAutoFillTarget);
    public const string RemoveBlankTextOption = nameof(RemoveBlankTextOption);
}
