using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.Form.ActivityLibrary.Contracts
{
    /// <summary>
    /// A form theme as the designer page saves it; members other than the name are kept as the
    /// page wrote them.
    /// </summary>
    public class FormTheme
    {
        public string Name { get; set; }

        [JsonExtensionData]
        public IDictionary<string, JToken> Settings { get; set; } = new Dictionary<string, JToken>();
    }
}
