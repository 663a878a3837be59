/*
 * String keys for metadata info entries. Each constant's value is identical to its own name.
 */
namespace UiPath.Shared.Activities.Business
{
    internal static class SharedMetadataInfoKeys
    {
        public const string RealType = "RealType";
        public const string Include = "Include";
        public const string Exclude = "Exclude";
        public const string DependsOn = "DependsOn";
    }
}
