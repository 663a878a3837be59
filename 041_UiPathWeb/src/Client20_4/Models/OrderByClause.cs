namespace UiPath.Web.Client20_4.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    public partial class OrderByClause
    {
        /// <summary>
        /// Initializes a new instance of the OrderByClause class.
        /// </summary>
        public OrderByClause()
        {
            // Both constructors end in CustomInit, so any defaults set there are applied after the
            // arguments have been assigned and can overwrite them.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the OrderByClause class.
        /// </summary>
        public OrderByClause(OrderByClause thenBy = default(OrderByClause), SingleValueNode expression = default(SingleValueNode), OrderByClauseDirection? direction = default(OrderByClauseDirection?), RangeVariable rangeVariable = default(RangeVariable), IEdmTypeReference itemType = default(IEdmTypeReference))
        {
            // The setters are private, so this constructor is the only way for calling code to
            // fill the clause. ThenBy links to a further clause, which makes a chain of sort keys.
            ThenBy = thenBy;
            Expression = expression;
            Direction = direction;
            RangeVariable = rangeVariable;
            ItemType = itemType;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();



        /// <summary>
        /// Gets or sets the ThenBy value.
        /// </summary>
        [JsonProperty(PropertyName = "ThenBy")]
        public OrderByClause ThenBy { get; private set; }

        /// <summary>
        /// Gets or sets the Expression value.
        /// </summary>
        [JsonProperty(PropertyName = "Expression")]
        public SingleValueNode Expression { get; private set; }

        /// <summary>
        /// Gets or sets the Direction value.
        /// </summary>
        [JsonProperty(PropertyName = "Direction")]
        public OrderByClauseDirection? Direction { get; private set; }

        /// <summary>
        /// Gets or sets the RangeVariable value.
        /// </summary>
        [JsonProperty(PropertyName = "RangeVariable")]
        public RangeVariable RangeVariable { get; private set; }

        /// <summary>
        /// Gets or sets the ItemType value.
        /// </summary>
        [JsonProperty(PropertyName = "ItemType")]
        public IEdmTypeReference ItemType { get; private set; }

    }
    /// <summary>
    /// Converts the direction to and from the exact strings used on the wire. The matching is
    /// case-sensitive.
    /// </summary>
    internal static class OrderByClauseDirectionEnumExtension
    {
        internal static string ToSerializedValue(this OrderByClauseDirection? value)
        {
            // A null direction gives a null string and is never passed to the non-nullable
            // overload.
            return value == null ? null : value.Value.ToSerializedValue();
        }

        internal static string ToSerializedValue(this OrderByClauseDirection value)
        {
            switch( value )
            {
                case OrderByClauseDirection.Ascending:
                    return "Ascending";
                case OrderByClauseDirection.Descending:
                    return "Descending";
            }
            // An enum value outside the listed cases serializes to null instead of throwing.
            return null;
        }

        internal static OrderByClauseDirection? ParseOrderByClauseDirection(this string value)
        {
            switch( value )
            {
                case "Ascending":
                    return OrderByClauseDirection.Ascending;
                case "Descending":
                    return OrderByClauseDirection.Descending;
            }
            // Any unknown or differently cased text, and null, parses to null rather than a
            // direction.
            return null;
        }
    }
}
