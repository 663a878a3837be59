// Stand-in for the activities platform library: the marker of a host feature that a member
// needs, and the resource type that file arguments hold.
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
}
