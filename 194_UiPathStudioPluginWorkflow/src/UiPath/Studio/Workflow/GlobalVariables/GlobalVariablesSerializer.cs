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
    }
}
