/*
 * Channel names for package addition and removal coordination messages.
 */
namespace UiPath.Core.Coordination
{
    public static class NodeCoordinationChannels
    {
        public const string PackagesAddedChannel = "Packages.Added";
        public const string PackagesRemovedChannel = "Packages.Removed";
    }
}
