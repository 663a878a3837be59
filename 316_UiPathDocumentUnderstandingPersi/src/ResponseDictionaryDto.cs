using System.Collections;
using System.Collections.Generic;
using System.Runtime;
using Microsoft.Rest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.DocumentUnderstanding.Persistence
{
    /// <summary>
    /// Wire shape with "Keys" and "Values" lists. Either may be null, since no constructor requires
    /// them.
    /// </summary>
    public class ResponseDictionaryDto
    {
        /// <summary>
        /// Initializes a new instance of the ResponseDictionaryDto class.
        /// </summary>
        public ResponseDictionaryDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the ResponseDictionaryDto class.
        /// </summary>
        public ResponseDictionaryDto(System.Collections.Generic.IList<string> keys = null, System.Collections.Generic.IList<string> values = null)
        {
          Keys = keys;
          Values = values;
        }

        /// <summary>
        /// The JSON names are fixed here, so renaming the C# properties does not change the wire
        /// format.
        /// </summary>
        [JsonProperty(PropertyName = "Keys")]
        public System.Collections.Generic.IList<string> Keys {get; set; }

        [JsonProperty(PropertyName = "Values")]
        public System.Collections.Generic.IList<string> Values {get; set; }
    }
}
