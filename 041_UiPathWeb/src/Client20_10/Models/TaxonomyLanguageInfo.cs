namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

        public partial class TaxonomyLanguageInfo
        {
            /// <summary>
            /// Initializes a new instance of the TaxonomyLanguageInfo class.
            /// </summary>
            public TaxonomyLanguageInfo()
            {
            }

            /// <summary>
            /// Initializes a new instance of the TaxonomyLanguageInfo class.
            /// </summary>
            public TaxonomyLanguageInfo(string name = default(string), string code = default(string))
            {
                // Both values are optional and there is no Validate, so either may be null. The
                // JSON names are lower case, "name" and "code".
                Name = name;
                Code = code;
            }

            [JsonProperty(PropertyName = "name")]
            public string Name { get; set; }

            [JsonProperty(PropertyName = "code")]
            public string Code { get; set; }

        }
}
