using Microsoft.OData.UriParser;

namespace UiPath.Orchestrator.Core.OData
{
    /// <summary>
    /// One comparison of a property with a constant, e.g. <c>TimeStamp gt 2020-01-01T00:00:00Z</c>.
    /// The value is the parsed literal (an enum literal stays an ODataEnumValue).
    /// </summary>
    public class BinaryOperationFilter
    {
        public string PropertyName { get; set; }

        public object Value { get; set; }

        public BinaryOperatorKind OperatorKind { get; set; }
    }
}
