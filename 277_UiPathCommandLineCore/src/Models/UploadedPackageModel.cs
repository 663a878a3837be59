/*
 * Records one uploaded package's id, version, key and package type.
 */
namespace UiPath.CommandLine.Core.Models
{
    public class UploadedPackageModel
    {
        public string Id { get; set; }
        public string Version { get; set; }
        public string Key { get; set; }
        public PackageType Type { get; set; }
    }
}
