/*
 * Mirrors a filter query option as JSON, holding a context, a validator, a parsed FilterClause and
 * the raw filter text.
 */
namespace UiPath.Web.Client20_4.Models
{
    using Newtonsoft.Json;

    public class FilterQueryOption
    {
        /// <summary>
        /// Initializes a new instance of the FilterQueryOption class.
        /// </summary>
        public FilterQueryOption() { }

        /// <summary>
        /// Initializes a new instance of the FilterQueryOption class.
        /// </summary>
        public FilterQueryOption(ODataQueryContext context = default(ODataQueryContext), object validator = default(object), FilterClause filterClause = default(FilterClause), string rawValue = default(string))
        {
            Context = context;
            Validator = validator;
            FilterClause = filterClause;
            RawValue = rawValue;
        }
        /// <summary>
        /// Context, FilterClause and RawValue have private setters, so once the object is built
        /// only deserialization can change them; Validator alone is publicly settable and typed as
        /// object, so it can carry any JSON shape.
        /// </summary>
        [JsonProperty(PropertyName = "Context")]
        public ODataQueryContext Context { get; private set; }

        [JsonProperty(PropertyName = "Validator")]
        public object Validator { get; set; }

        [JsonProperty(PropertyName = "FilterClause")]
        public FilterClause FilterClause { get; private set; }

        [JsonProperty(PropertyName = "RawValue")]
        public string RawValue { get; private set; }
    }
}
