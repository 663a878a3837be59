using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using UiPath.Studio.Workflow.Shared.GlobalVariables;

namespace UiPath.Studio.Workflow.GlobalVariables
{
    /// <summary>
    /// Serializes the definitions as JSON; the serialization reference is the SHA-256 of that JSON.
    /// </summary>
    public class GlobalVariablesSerializer : IGlobalVariablesSerializer
    {
        private static string Serialize(IEnumerable<GlobalVariableDefinition> variables) =>
            JsonConvert.SerializeObject((variables ?? Enumerable.Empty<GlobalVariableDefinition>()).ToList());

        public string GetUniqueSerializationReference(IEnumerable<GlobalVariableDefinition> variables)
        {
            using var sha = SHA256.Create();
            var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Serialize(variables)));
            return BitConverter.ToString(hash).Replace("-", string.Empty);
        }
    }
}
