/*
 * Groups string constants, each equal to its own name, for use as metadata keys. Because they are
 * const, each value is copied into the code that reads it at compile time, so changing a value
 * requires rebuilding every assembly that uses it.
 */
namespace UiPath.Shared.Activities.Business
{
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
    }
}
