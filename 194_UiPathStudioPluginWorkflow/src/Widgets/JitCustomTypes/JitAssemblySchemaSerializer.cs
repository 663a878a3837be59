/*
 * Keeps a list of compiler commands in a JSON schema file, JitCustomTypesSchema.json, under the
 * project's versioned JIT resource path. Reading yields an empty schema when the file is missing,
 * unreadable or unparsable. Appending reads the current schema, adds one command and rewrites the
 * whole file as camel-case, indented JSON. A failed read during an append therefore replaces every
 * earlier command with only the new one.
 */
using System.IO.Abstractions;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Interfaces;
using UiPath.Studio.Workflow.Shared.JitCustomTypes.Utils;
using UiPath.StudioCommon.CustomEntities;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes
{
    public class JitAssemblySchemaSerializer : IJitAssemblySchemaWriter
    {
        private static readonly string JitAssemblySchemaFileName = "JitCustomTypesSchema.json";

        private static readonly DefaultContractResolver ContractResolver = new()
        {
            NamingStrategy = new CamelCaseNamingStrategy()
        };

        private readonly IFileSystem _fileSystem;

        public JitAssemblySchemaSerializer(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public JitAssemblySchema GetJitAssemblySchema(string projectDirectory)
        {
            try
            {
                var path = JitAssemblyUtils.GetJitResourceVersionedPath(projectDirectory, JitAssemblySchemaFileName);

                if (!_fileSystem.File.Exists(path))
                {
                    return new JitAssemblySchema();
                }

                var text = _fileSystem.File.ReadAllText(path);
            
                // Reading uses default settings without the camel-case resolver; Newtonsoft
                // matches property names case-insensitively by default, so the camel-case names
                // written below still bind.
                return JsonConvert.DeserializeObject<JitAssemblySchema>(text);
            }
            catch
            {
                return new JitAssemblySchema();
            }
        }

        public void AppendCommandToSchema(string projectDirectory, JitAssemblyCompilerCommand compilerCommand)
        {
            var schema = GetJitAssemblySchema(projectDirectory);
            // Commands accumulate in call order; appending the same command twice stores it twice.
            schema.JitAssemblyCompilerCommands.Add(compilerCommand);

            var path = JitAssemblyUtils.GetJitResourceVersionedPath(projectDirectory, JitAssemblySchemaFileName);
            var text = JsonConvert.SerializeObject(schema, new JsonSerializerSettings
            {
                ContractResolver = ContractResolver,
                Formatting = Newtonsoft.Json.Formatting.Indented,
            });
            // WriteAllText replaces the file's full contents with the re-serialized schema.
            _fileSystem.File.WriteAllText(path, text);
        }
    }
}
