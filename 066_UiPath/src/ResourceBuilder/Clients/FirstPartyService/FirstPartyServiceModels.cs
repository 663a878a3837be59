using System.Text.Json.Serialization;

namespace UiPath.ResourceBuilder.Clients.FirstPartyService
{
    // Bodies of the solutions contract that each first-party service serves. Those whose members
    // the code reads carry them; the others keep every member they receive in
    // AdditionalProperties. Enums that no code names a member of are declared without members.

    public class ResourceIdentifiersOfExportResourceIdentifier : JsonModelBase
    {
        [JsonPropertyName("resources")]
        public IReadOnlyList<ExportResourceIdentifier> Resources { get; set; } = [];
    }

    public class ExportResourceIdentifier : JsonModelBase
    {
        [JsonPropertyName("key")]
        public string Key { get; set; }

        [JsonPropertyName("kind")]
        public string Kind { get; set; }

        [JsonPropertyName("type")]
        public string Type { get; set; }

        [JsonPropertyName("folderKey")]
        public Guid? FolderKey { get; set; }

        [JsonPropertyName("folderKeys")]
        public IReadOnlyList<Guid> FolderKeys { get; set; } = [];
    }

    public class SolutionResources : JsonModelBase
    {
        [JsonPropertyName("resources")]
        public IReadOnlyList<SolutionResourceOfDictionaryOfStringAndObject> Resources { get; set; } = [];

        [JsonPropertyName("files")]
        public IReadOnlyList<SolutionFile> Files { get; set; }
    }

    public class SolutionResourceOfDictionaryOfStringAndObject : JsonModelBase
    {
        [JsonPropertyName("apiVersion")]
        public string ApiVersion { get; set; }

        [JsonPropertyName("kind")]
        public string Kind { get; set; }

        [JsonPropertyName("key")]
        public string Key { get; set; }

        [JsonPropertyName("type")]
        public string Type { get; set; }

        [JsonPropertyName("folderKeys")]
        public IReadOnlyList<Guid> FolderKeys { get; set; }

        [JsonPropertyName("spec")]
        public IDictionary<string, object> Spec { get; set; } = new Dictionary<string, object>();

        [JsonPropertyName("dependencies")]
        public IReadOnlyList<Dependency> Dependencies { get; set; }
    }

    public class SolutionFile : JsonModelBase
    {
        [JsonPropertyName("key")]
        public string Key { get; set; }

        [JsonPropertyName("kind")]
        public string Kind { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("version")]
        public string Version { get; set; }

        [JsonPropertyName("url")]
        public string Url { get; set; }
    }

    public class Dependency : JsonModelBase
    {
        [JsonPropertyName("key")]
        public string Key { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("namespace")]
        public string Namespace { get; set; }

        [JsonPropertyName("kind")]
        public string Kind { get; set; }

        [JsonPropertyName("type")]
        public string Type { get; set; }

        [JsonPropertyName("hasSameFolder")]
        public bool? HasSameFolder { get; set; }

        [JsonPropertyName("folderKey")]
        public Guid? FolderKey { get; set; }
    }

    public enum QueryOptions { }
    public enum SolutionDeploymentAction { }

    public class ActionValidationResult : JsonModelBase { }
    public class LookupResponse : JsonModelBase { }
    public class ResourceIdentifiersOfUninstallResourceIdentifier : JsonModelBase { }
    public class SetRuntimeDependenciesRequest : JsonModelBase { }
    public class SolutionResult : JsonModelBase { }
}
