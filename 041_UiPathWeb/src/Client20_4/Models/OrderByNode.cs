namespace UiPath.Web.Client20_4.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    public partial class OrderByNode
    {
        /// <summary>
        /// Initializes a new instance of the OrderByNode class.
        /// </summary>
        public OrderByNode()
        {
            // CustomInit runs last in both constructors, so defaults set in it can override the
            // constructor arguments.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the OrderByNode class.
        /// </summary>
        public OrderByNode(OrderByNodeDirection? direction = default(OrderByNodeDirection?))
        {
            Direction = direction;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();



        /// <summary>
        /// Gets or sets the Direction value.
        /// </summary>
        [JsonProperty(PropertyName = "Direction")]
        public OrderByNodeDirection? Direction { get; private set; }

    }
    /// <summary>
    /// Maps the direction to and from its wire strings. The match is exact and case-sensitive.
    /// </summary>
    internal static class OrderByNodeDirectionEnumExtension
    {
        internal static string ToSerializedValue(this OrderByNodeDirection? value)
        {
            // Null stays null and never reaches the switch.
            return value == null ? null : value.Value.ToSerializedValue();
        }

        internal static string ToSerializedValue(this OrderByNodeDirection value)
        {
            switch( value )
            {
                case OrderByNodeDirection.Ascending:
                    return "Ascending";
                case OrderByNodeDirection.Descending:
                    return "Descending";
            }
            // Values that are not listed give null.
            return null;
        }

        internal static OrderByNodeDirection? ParseOrderByNodeDirection(this string value)
        {
            switch( value )
            {
                case "Ascending":
                    return OrderByNodeDirection.Ascending;
                case "Descending":
                    return OrderByNodeDirection.Descending;
            }
            // Unrecognized strings, including null, parse to null.
            return null;
        }
    }
}
