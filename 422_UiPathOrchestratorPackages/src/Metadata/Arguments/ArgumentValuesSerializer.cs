/*
 * Serializes argument values to a JSON object keyed by name, dropping entries with null values and
 * returning null when nothing remains.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace UiPath.Orchestrator.Packages.Metadata.Arguments
{
    public class ArgumentValuesSerializer : IArgumentValuesSerializer
    {
        public string Serialize(IEnumerable<ArgumentValue> values)
        {
            if (values == null)
            {
                return null;
            }

            // ToDictionary throws when two kept values share a name; for a=1 and b=null the output
            // is {"a":1}.
            var dictionary = values.Where(x => x.Value != null)
                .ToDictionary(x => x.Name, x => x.Value);

            if (!dictionary.Any())
            {
                return null;
            }

            return JsonConvert.SerializeObject(dictionary);
        }
    }
}
