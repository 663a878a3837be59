// Stand-in for the activities platform library: the marker of a host feature that a member
// needs, and the resource type that file arguments hold (a local one is its own file; fetching a
// remote one needs the platform).
namespace UiPath.Platform
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class FeatureRequirementAttribute : Attribute
    {
        public FeatureRequirementAttribute(string feature) => Feature = feature;

        public string Feature { get; }
    }
}

namespace UiPath.Platform.ResourceHandling
{
    public interface IResource { }

    /// <summary>A file or folder on this machine.</summary>
    public interface ILocalResource : IResource
    {
        string LocalPath { get; }

        /// <summary>Makes the file or folder ready at <see cref="LocalPath"/> (a local one already is).</summary>
        System.Threading.Tasks.Task ResolveAsync(bool force = false, System.Threading.CancellationToken cancellationToken = default);
    }

    public static class ResourceExtensions
    {
        /// <summary>The resource as a file on this machine: a local resource is itself; fetching a remote one needs the platform.</summary>
        public static ILocalResource ToLocalResource(this IResource resource) => resource switch
        {
            null => null,
            ILocalResource local => local,
            _ => throw new System.NotSupportedException("A remote resource needs the platform to fetch a local copy.")
        };
    }

    /// <summary>An entry that a resource browser lists: a file or a folder.</summary>
    public class BrowserItem
    {
        public string ID { get; set; }
        public string FullName { get; set; }
        public bool IsFolder { get; set; }
    }

    /// <summary>Lists the entries under a parent (the top level when none) for the designer's resource picker.</summary>
    public interface IBrowserService
    {
        System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<BrowserItem>> GetChildrenAsync(BrowserItem parent = null, string filter = null, System.Threading.CancellationToken ct = default);
    }
}
