/*
 * Metadata type names for credentials and assets, each equal to its constant name.
 */
namespace UiPath.Shared.Activities.Business;

internal static class SharedMetadataInfoTypes
{
    public const string Credential = nameof(Credential);
    public const string Asset = nameof(Asset);
}
