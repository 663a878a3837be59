// Stand-in for the activities contracts: a package reference by id and version.
namespace UiPath.Activities.Contracts
{
    public class Package
    {
        public Package(string id, string version)
        {
            Id = id;
            Version = version;
        }

        public string Id { get; }

        /// <summary>The version, or version range, that is referenced.</summary>
        public string Version { get; }
    }
}
