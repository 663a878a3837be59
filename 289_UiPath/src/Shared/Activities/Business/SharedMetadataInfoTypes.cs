/*
 * Two string constants, each equal to its own name, grouped for shared use.
 */
namespace UiPath.Shared.Activities.Business
{
    internal static class SharedMetadataInfoTypes
    {
        public const string Credential = "Credential";
        public const string Asset = "Asset";
    }
}
