using System.Collections.Generic;
using System.Linq;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace UiPath.Extension.Swagger
{
    /// <summary>
    /// This is required because swagger generator automatically adds all possible Request Content-Type
    /// Unfortunately, studio has problem with easily handling multiple content types for request body
    /// To Generate multipart request body, you don't need additional configuration as swagger by default generates
    /// multipart for parameters marked as [FromForm].
    /// </summary>
    public class RequestBodyContentTypeApplicationJson : IOperationFilter
    {
        public void Apply(OpenApiOperation operation, OperationFilterContext context)
        {
            var requestBodyOpenApiContent = operation.RequestBody?.Content;
            // The other types are dropped only when JSON is offered. With no body, no content or
            // no JSON entry, the operation is left as generated.
            if (requestBodyOpenApiContent?.Keys != null && requestBodyOpenApiContent.Keys.Any(k => k == "application/json"))
            {
                foreach (var k in requestBodyOpenApiContent.Keys)
                {
                    // The match is exact and case-sensitive, so a key such as JSON with a charset
                    // suffix is removed.
                    if (!k.Equals("application/json"))
                    {
                        requestBodyOpenApiContent.Remove(k);
                    }
                }
            }
        }
    }
    
}
