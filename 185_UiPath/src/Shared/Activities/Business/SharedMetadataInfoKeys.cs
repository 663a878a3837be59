/*
 * Holds string keys for metadata entries, each spelled exactly like its member name.
 */
namespace UiPath.Shared.Activities.Business
{
    internal static class SharedMetadataInfoKeys
    {
        /// <summary>
        /// These constants carry no behavior, so changing a value changes the key that every user
        /// looks up.
        /// </summary>
        public const string RealType = "RealType";
        public const string Include = "Include";
        public const string Exclude = "Exclude";
        public const string DependsOn = "DependsOn";
        /// <summary>
        /// Four keys share the UIAutomation prefix, and they are Pascal-case, unlike the lower-case
        /// keys in UiAutomationProviderKeys.
        /// </summary>
        public const string UIAutomationHost = "UIAutomationHost";
        public const string UIAutomationProvider = "UIAutomationProvider";
        public const string UIAutomationProcessNames = "UIAutomationProcessNames";
        public const string UIAutomationHostIdentifier = "UIAutomationHostIdentifier";
        public const string IsLinkedToActivityGenericTypeArgument = "IsLinkedToActivityGenericTypeArgument";
        public const string IsAutoFillTarget = "IsAutoFillTarget";
        public const string RemoveBlankTextOption = "RemoveBlankTextOption";
    }
}
