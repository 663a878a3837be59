/*
 * Three groups of metadata string constants: info keys, info type values and UI automation
 * provider keys.
 */
namespace UiPath.Shared.Activities.Business
{
    /// <summary>
    /// IsAutoFillTarget holds the same text as Constants.IsAutoFillTarget in the Excel activities.
    /// </summary>
    internal static class SharedMetadataInfoKeys
    {
        public const string RealType = "RealType";
        public const string Include = "Include";
        public const string Exclude = "Exclude";
        public const string DependsOn = "DependsOn";
        public const string UIAutomationHost = "UIAutomationHost";
        public const string UIAutomationProvider = "UIAutomationProvider";
        public const string UIAutomationProcessNames = "UIAutomationProcessNames";
        public const string UIAutomationHostIdentifier = "UIAutomationHostIdentifier";
        public const string IsLinkedToActivityGenericTypeArgument = "IsLinkedToActivityGenericTypeArgument";
        public const string IsAutoFillTarget = "IsAutoFillTarget";
        public const string RemoveBlankTextOption = "RemoveBlankTextOption";
    }

    /// <summary>
    /// Type values that go with metadata keys, not keys themselves.
    /// </summary>
    internal static class SharedMetadataInfoTypes
    {
        public const string Credential = "Credential";
        public const string Asset = "Asset";
    }

    /// <summary>
    /// All lowercase, unlike the other groups, so lookups must match that case.
    /// </summary>
    internal static class UiAutomationProviderKeys
    {
        public const string Hwnd = "hwnd";
        public const string Pid = "pid";
        public const string Error = "error";
        public const string Info = "info";
    }
}
