/*
 * Defines two type names, Credential and Asset, as string constants.
 */
namespace UiPath.Shared.Activities.Business
{
    internal static class SharedMetadataInfoTypes
    {
        public const string Credential = "Credential";
        public const string Asset = "Asset";
    }
}
