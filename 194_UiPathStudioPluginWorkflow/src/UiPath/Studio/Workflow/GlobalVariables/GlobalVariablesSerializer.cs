using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UiPath.Studio.Workflow.Shared.GlobalVariables;
using UiPath.Studio.Workflow.Shared.JitCustomTypes.Utils;

namespace UiPath.Studio.Workflow.GlobalVariables
{
    /// <summary>
    /// Serializes the definitions as JSON; the serialization reference is the SHA-256 of that JSON.
    /// </summary>
    public class GlobalVariablesSerializer : IGlobalVariablesSerializer
    {
        private static string Serialize(IEnumerable<GlobalVariableDefinition> variables) =>
            JsonConvert.SerializeObject((variables ?? Enumerable.Empty<GlobalVariableDefinition>()).ToList());

        public string GetUniqueSerializationReference(IEnumerable<GlobalVariableDefinition> variables) =>
            JitAssemblyUtils.GetSignature(Serialize(variables)).ToUpperInvariant();

        public IReadOnlyCollection<GlobalVariableDefinition> LoadGlobalVariables(string projectDirectory)
        {
            var path = System.IO.Path.Combine(projectDirectory, ".project", "globalVariables.json");
            if (!System.IO.File.Exists(path))
            {
                return new List<GlobalVariableDefinition>();
            }

            return JsonConvert.DeserializeObject<List<GlobalVariableDefinition>>(System.IO.File.ReadAllText(path)) ?? new List<GlobalVariableDefinition>();
        }
    }
}
