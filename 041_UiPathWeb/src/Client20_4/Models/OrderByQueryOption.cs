namespace UiPath.Web.Client20_4.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public partial class OrderByQueryOption
    {
        /// <summary>
        /// Initializes a new instance of the OrderByQueryOption class.
        /// </summary>
        public OrderByQueryOption()
        {
            // CustomInit runs after every assignment, so it sees the final field values.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the OrderByQueryOption class.
        /// </summary>
        public OrderByQueryOption(ODataQueryContext context = default(ODataQueryContext), System.Collections.Generic.IList<OrderByNode> orderByNodes = default(System.Collections.Generic.IList<OrderByNode>), string rawValue = default(string), object validator = default(object), OrderByClause orderByClause = default(OrderByClause))
        {
            // Every property except Validator has a private setter, so this constructor is the
            // only way for callers to set them. Validator alone can be changed later.
            Context = context;
            OrderByNodes = orderByNodes;
            RawValue = rawValue;
            Validator = validator;
            OrderByClause = orderByClause;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();



        /// <summary>
        /// Gets or sets the Context value.
        /// </summary>
        [JsonProperty(PropertyName = "Context")]
        public ODataQueryContext Context { get; private set; }

        /// <summary>
        /// Gets or sets the OrderByNodes value.
        /// </summary>
        [JsonProperty(PropertyName = "OrderByNodes")]
        public System.Collections.Generic.IList<OrderByNode> OrderByNodes { get; private set; }

        /// <summary>
        /// Gets or sets the RawValue value.
        /// </summary>
        [JsonProperty(PropertyName = "RawValue")]
        public string RawValue { get; private set; }

        /// <summary>
        /// Gets or sets the Validator value.
        /// </summary>
        [JsonProperty(PropertyName = "Validator")]
        public object Validator { get; set; }

        /// <summary>
        /// Gets or sets the OrderByClause value.
        /// </summary>
        [JsonProperty(PropertyName = "OrderByClause")]
        public OrderByClause OrderByClause { get; private set; }

    }
}
