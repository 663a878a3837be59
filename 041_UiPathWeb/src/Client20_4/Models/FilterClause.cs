namespace UiPath.Web.Client20_4.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// OData filter parse result. Its setters are private, so values come only from the constructor
    /// or from deserialization.
    /// </summary>
    public class FilterClause
    {
        /// <summary>
        /// Initializes a new instance of the FilterClause class.
        /// </summary>
        public FilterClause() { }

        /// <summary>
        /// Initializes a new instance of the FilterClause class.
        /// </summary>
        public FilterClause(SingleValueNode expression = default(SingleValueNode), RangeVariable rangeVariable = default(RangeVariable), IEdmTypeReference itemType = default(IEdmTypeReference))
        {
            Expression = expression;
            RangeVariable = rangeVariable;
            ItemType = itemType;
        }
        [JsonProperty(PropertyName = "Expression")]
        public SingleValueNode Expression { get; private set; }

        [JsonProperty(PropertyName = "RangeVariable")]
        public RangeVariable RangeVariable { get; private set; }

        [JsonProperty(PropertyName = "ItemType")]
        public IEdmTypeReference ItemType { get; private set; }
    }
}
