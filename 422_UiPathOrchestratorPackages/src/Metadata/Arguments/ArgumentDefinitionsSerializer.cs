/*
 * Serializes argument definitions to a JSON array string, but returns null rather than "[]" when
 * the sequence is null or empty, so an empty list is stored as null.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace UiPath.Orchestrator.Packages.Metadata.Arguments
{
    public class ArgumentDefinitionsSerializer : IArgumentDefinitionsSerializer
    {
        public string Serialize(IEnumerable<ArgumentDefinition> definitions)
        {
            if (definitions == null || !definitions.Any())
            {
                return null;
            }

            return JsonConvert.SerializeObject(definitions);
        }
    }
}
