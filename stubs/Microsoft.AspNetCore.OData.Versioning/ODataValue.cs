// Stand-in for the API versioning library's API explorer: the shape of an OData response that
// carries its payload in "value", named in response-type documentation.
namespace Microsoft.AspNet.OData
{
    public class ODataValue<T>
    {
        public T Value { get; set; }
    }
}
