/*
 * Reads a project JSON stream into PackageProjectMetadata, keeping the raw text in ProjectJson and
 * picking out only a fixed set of properties by their dotted path. A JsonTextReader walks every
 * token. When it sits on a property name with a known path, a local helper steps onto the value
 * and deserializes it, which consumes that value so the walk resumes after it. Any exception
 * during the walk yields a null result and an invalid-JSON result that carries the exception
 * message.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.Orchestrator.Core.Validation;
using UiPath.Orchestrator.Packages.EntryPoints;
using UiPath.Orchestrator.Resources.Server;

namespace UiPath.Orchestrator.Packages.Metadata
{
    public class PackageProjectSerializer : IPackageProjectSerializer
    {
        private readonly JsonSerializer _jsonSerializer;

        public PackageProjectSerializer()
        {
            _jsonSerializer = new JsonSerializer();
        }

        public ValidationResult TryDeserialize(Stream stream, out PackageProjectMetadata pkgProjMetadata)
        {
            // Disposing the StreamReader also disposes the caller's stream; the whole text is read
            // first so it can be kept as ProjectJson.
            using (var streamReader = new StreamReader(stream))
            {
                var projectJson = streamReader.ReadToEnd();
                pkgProjMetadata = new PackageProjectMetadata { ProjectJson = projectJson };
                using (var sr = new StringReader(projectJson))
                {
                    using (var jsonReader = new JsonTextReader(sr))
                    {
                        try
                        {
                            while (jsonReader.Read())
                            {
                                string path;
                                if (jsonReader.TokenType != JsonToken.PropertyName)
                                {
                                    continue;
                                }

                                // Path includes the parent names, so "outputType" inside
                                // "designOptions" reads as "designOptions.outputType"; the reader
                                // enters unmatched properties, which is how it reaches nested
                                // known paths. Matching is exact and case-sensitive.
                                switch (path = jsonReader.Path)
                                {
                                    case JsonPaths.InputArguments:
                                        pkgProjMetadata.Arguments.Input = DeserializeArguments();
                                        break;
                                    case JsonPaths.OutputArguments:
                                        pkgProjMetadata.Arguments.Output = DeserializeArguments();
                                        break;
                                    case JsonPaths.ProjectProfile:
                                        pkgProjMetadata.ProjectProfile = Deserialize<string>();
                                        break;
                                    case JsonPaths.OutputType:
                                        pkgProjMetadata.OutputType = Deserialize<string>();
                                        break;
                                    case JsonPaths.RequiresUserInteraction:
                                        pkgProjMetadata.RequiresUserInteraction = Deserialize<bool>();
                                        break;
                                    case JsonPaths.EntryPoints:
                                        // Deserializing the whole array consumes it, so properties
                                        // inside entry points, whose paths carry indexes like
                                        // entryPoints[0], never reach the switch; a repeated
                                        // entryPoints property appends again.
                                        pkgProjMetadata.EntryPoints.AddRange(Deserialize<System.Collections.Generic.List<PackageProjectEntryPoint>>());
                                        break;
                                    case JsonPaths.EntryPointsInfo:
                                        pkgProjMetadata.EntryPointsInfo.AddRange(Deserialize<System.Collections.Generic.List<PackageProjectEntryPointInfo>>());   
                                        break;
                                }
                            }

                            return ValidationResult.Success;
                        }
                        catch (Exception e)
                        {
                            // The output is null on failure, even though properties read before
                            // the error had already been set.
                            pkgProjMetadata = null;
                            return ValidationResult
                                .From(Resource.ArgumentMetadataInvalidJson)
                                .Join(ValidationResult.From(e.Message));
                        }

                        T Deserialize<T>()
                        {
                            // Moves from the property name onto its value; the serializer then
                            // reads the full value and leaves the reader on the value's last
                            // token.
                            jsonReader.Read();
                            return _jsonSerializer.Deserialize<T>(jsonReader);
                        }

                        string DeserializeArguments()
                        {
                            // Keeps the argument JSON as text whatever its shape; whitespace-only
                            // text is stored as null.
                            var arguments = Deserialize<JToken>().ToString();
                            return string.IsNullOrWhiteSpace(arguments) ? null : arguments;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Dotted paths as JsonTextReader reports them for property names nested under their parent
        /// objects.
        /// </summary>
        private static class JsonPaths
        {
            public const string InputArguments = "arguments.input";
            public const string OutputArguments = "arguments.output";
            public const string ProjectProfile = "designOptions.projectProfile";
            public const string OutputType = "designOptions.outputType";
            public const string EntryPoints = "entryPoints";
            public const string RequiresUserInteraction = "runtimeOptions.requiresUserInteraction";
            public const string EntryPointsInfo = "designOptions.fileInfoCollection";
        }
    }
}
