using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.Web.Client20_4.Models
{
    /// <summary>
    /// Both properties have private setters. After construction they change only through the
    /// constructor or through deserialization via their JsonProperty attributes.
    /// </summary>
    public class SelectExpandClause
    {
        /// <summary>
        /// Initializes a new instance of the SelectExpandClause class.
        /// </summary>
        public SelectExpandClause()
        {
        }

        /// <summary>
        /// Initializes a new instance of the SelectExpandClause class.
        /// </summary>
        public SelectExpandClause(IList<object> selectedItems = default(IList<object>), bool? allSelected = default(bool?))
        {
            SelectedItems = selectedItems;
            AllSelected = allSelected;
        }

        /// <summary>
        /// JSON names here are PascalCase, unlike the camelCase names in the request models.
        /// </summary>
        [JsonProperty(PropertyName = "SelectedItems")]
        public IList<object> SelectedItems { get; private set; }

        [JsonProperty(PropertyName = "AllSelected")]
        public bool? AllSelected { get; private set; }
    }
}
