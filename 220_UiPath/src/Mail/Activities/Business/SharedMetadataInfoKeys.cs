/*
 * Defines three constant string keys, each equal to its own name, for shared metadata entries.
 */
namespace UiPath.Mail.Activities.Business
{
    internal static class SharedMetadataInfoKeys
    {
        public const string RealType = "RealType";
        public const string Include = "Include";
        public const string Exclude = "Exclude";
    }
}
