/*
 * Describes one version of a resource's metadata: the version descriptor, designer and upload
 * flags, the property specs, and the file kinds allowed for upload. JSON members with no matching
 * property are kept in ExtensionData.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace UiPath.Solutions.Core.Abstractions
{
    public class ResourceMetadataVersion
    {
        [Required]
        public ResourceVersion Version { get; set; }

        public bool VisibleInDesigner { get; set; }

        public ResourceScope Scope { get; set; }

        public ReplaceOption ReplaceOption { get; set; }

        public bool? InPlaceUpgradeOnSameName { get; set; }

        public bool FileUpload { get; set; }

        public bool SupportsInLineCreation { get; set; }

        public bool SaveFileAtDesignTime { get; set; }

        public bool SupportsDebugProvisioning { get; set; }

        public List<KeyValuePair<string, string>> FileUploadKinds { get; set; } = [];

        [Required]
        public ResourcePropertyMetadata[] Spec { get; set; } = System.Array.Empty<ResourcePropertyMetadata>();

        [JsonExtensionData]
        public Dictionary<string, object> ExtensionData { get; set; } = [];

        /// <summary>
        /// Retrieves the regex used to validate the filename of a file of a given kind.
        /// </summary>
        /// <param name="fileKind">The requested file kind.</param>
        public string GetFileNameRegexOrDefault(string fileKind)
        {
            // Each pair is cast to a nullable pair, so FirstOrDefault gives null instead of a
            // default pair when no key matches. Keys are compared without case, and the first
            // match wins.
            KeyValuePair<string, string>? res = FileUploadKinds.Where(x =>
                string.Equals(x.Key, fileKind, StringComparison.OrdinalIgnoreCase)).Cast<KeyValuePair<string, string>?>().FirstOrDefault();

            return res?.Value;
        }

        public string ToServiceName()
        {
            // Takes the text before the first '/', so "orchestrator/assets" gives "orchestrator".
            // A Uri with no slash is returned whole. Version and its Uri must not be null.
            return Version.Uri.Split('/')[0];
        }
    }
}
