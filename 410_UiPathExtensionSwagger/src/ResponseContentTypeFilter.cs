using System.Linq;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace UiPath.Extension.Swagger
{
    /// <summary>
    /// Filter application/json content.
    /// It has been done because some application(Automation cloud Orchestrator) requires exact content type
    /// You can use [Produces("application/json",..)] for ApiContoller or addition global option will be used (services.AddSwaggerGen(options => options.Produces(...))
    /// </summary>
    public class ResponseContentTypeFilter : IOperationFilter
    {
        public void Apply(OpenApiOperation operation, OperationFilterContext context)
        {
            // Each response status is handled on its own, so one that offers no JSON keeps all its
            // types.
            foreach (var actionResult in operation.Responses.Values)
            {
                var openApiMediaTypeDictionary = actionResult.Content;
                // Null content, or content without a JSON entry, is left as generated.
                if (openApiMediaTypeDictionary?.Keys != null && openApiMediaTypeDictionary.Keys.Any(k => k == "application/json"))
                {
                    foreach (var k in openApiMediaTypeDictionary.Keys)
                    {
                        // The match is exact and case-sensitive, so a key such as JSON with a
                        // charset suffix is removed.
                        if (!k.Equals("application/json"))
                        {
                            openApiMediaTypeDictionary.Remove(k);
                        }
                    }
                }
            }
        }
    }
}
