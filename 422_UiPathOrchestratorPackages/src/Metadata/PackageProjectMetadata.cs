using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.Orchestrator.Packages.EntryPoints;

namespace UiPath.Orchestrator.Packages.Metadata
{
    /// <summary>
    /// What a package's project file says about it: output type, arguments, entry points and the
    /// data files of its entry points.
    /// </summary>
    public class PackageProjectMetadata
    {
        public string ProjectJson { get; set; }

        public ArgumentMetadata Arguments { get; set; } = new ArgumentMetadata();

        public string ProjectProfile { get; set; }

        /// <summary>
        /// "Process", "Library" or "Tests"; none in older projects.
        /// </summary>
        public string OutputType { get; set; }

        public bool RequiresUserInteraction { get; set; }

        public List<PackageProjectEntryPoint> EntryPoints { get; set; } = new List<PackageProjectEntryPoint>();

        public List<PackageProjectEntryPointInfo> EntryPointsInfo { get; set; } = new List<PackageProjectEntryPointInfo>();

        public ProjectType ProjectType => OutputType?.ToLowerInvariant() switch
        {
            "process" => ProjectType.Workflow,
            "library" => ProjectType.Library,
            "tests" => ProjectType.Tests,
            _ => ProjectType.Legacy,
        };

        public static PackageProjectMetadata ProcessLibrary() => new PackageProjectMetadata { OutputType = "Library" };

        /// <summary>
        /// Writes this project into the stored metadata and gives the stored entry points that it
        /// replaces.
        /// </summary>
        public (UiPackageMetadata metadata, IList<UiPackageEntryPoint> entryPointsToDelete) ToUiPackageMetadata(UiPackageMetadata metadata)
        {
            metadata.ProjectType = ProjectType;
            metadata.ProjectJson = ProjectJson;
            metadata.ProjectProfile = ProjectProfile;
            metadata.RequiresUserInteraction = RequiresUserInteraction;
            metadata.InputArguments = Arguments?.Input;
            metadata.OutputArguments = Arguments?.Output;

            var entryPointsToDelete = metadata.EntryPoints?.ToList() ?? new List<UiPackageEntryPoint>();
            metadata.EntryPoints = EntryPoints.Select(ToEntryPoint).ToList();
            metadata.SupportsMultipleEntryPoints = metadata.EntryPoints.Count > 0;
            return (metadata, entryPointsToDelete);
        }

        private UiPackageEntryPoint ToEntryPoint(PackageProjectEntryPoint entryPoint)
        {
            var info = EntryPointsInfo.FirstOrDefault(x => string.Equals(x.FileName, entryPoint.FilePath, StringComparison.OrdinalIgnoreCase));
            return new UiPackageEntryPoint
            {
                UniqueId = entryPoint.UniqueId,
                Path = entryPoint.FilePath,
                InputArguments = entryPoint.Input,
                OutputArguments = entryPoint.Output,
                DataVariation = info?.DataVariationContent == null
                    ? null
                    : new UiPackageEntryPointDataVariation { Path = info.DataVariationEffectivePath, Content = info.DataVariationContent },
            };
        }
    }

    /// <summary>
    /// An entry point of the project file; its arguments are kept as their JSON text.
    /// </summary>
    public class PackageProjectEntryPoint
    {
        public string FilePath { get; set; }

        public Guid UniqueId { get; set; }

        [JsonConverter(typeof(JsonTextConverter))]
        public string Input { get; set; }

        [JsonConverter(typeof(JsonTextConverter))]
        public string Output { get; set; }
    }

    /// <summary>
    /// A file entry of the project's design options, with the data file of its tests.
    /// </summary>
    public class PackageProjectEntryPointInfo
    {
        public string FileName { get; set; }

        [JsonProperty("dataVariationFilePath")]
        public string DataVariationEffectivePath { get; set; }

        [JsonIgnore]
        public string DataVariationContent { get; set; }
    }

    /// <summary>
    /// The input and output argument definitions, as JSON arrays.
    /// </summary>
    public class ArgumentMetadata
    {
        public string Input { get; set; }

        public string Output { get; set; }

        public UiPackageMetadata ToUiPackageMetadata(UiPackageMetadata metadata)
        {
            metadata.InputArguments = Input;
            metadata.OutputArguments = Output;
            return metadata;
        }
    }

    public static class UiPackageMetadataExtensions
    {
        public static PackageKey ToPackageKey(this UiPackageMetadata metadata) => new PackageKey(metadata.Identifier, metadata.Version);

        /// <summary>
        /// No metadata gives no arguments.
        /// </summary>
        public static ArgumentMetadata ToArguments(this UiPackageMetadata metadata) =>
            metadata == null ? null : new ArgumentMetadata { Input = metadata.InputArguments, Output = metadata.OutputArguments };

        public static bool IsNew(this UiPackageMetadata metadata) => metadata.IsTransient();
    }

    /// <summary>
    /// Reads any JSON value as its text (null stays null).
    /// </summary>
    internal sealed class JsonTextConverter : JsonConverter<string>
    {
        public override string ReadJson(JsonReader reader, Type objectType, string existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            var token = JToken.ReadFrom(reader);
            return token.Type == JTokenType.Null ? null : token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
        }

        public override void WriteJson(JsonWriter writer, string value, JsonSerializer serializer) =>
            writer.WriteRawValue(value ?? "null");
    }
}
