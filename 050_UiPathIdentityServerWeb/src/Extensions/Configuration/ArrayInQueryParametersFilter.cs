/*
 * Swagger operation filter that sets the form style on array-typed query parameters that have no
 * style, leaving explicit styles and every non-query or non-array parameter untouched.
 */
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;
using System.Linq;

namespace UiPath.IdentityServer.Web.Extensions.Configuration
{
    public class ArrayInQueryParametersFilter : IOperationFilter
    {
        public void Apply(OpenApiOperation operation, OperationFilterContext context)
        {
            var queryParametersOfTypeArray = operation
                .Parameters
                .Where(x => x.In == ParameterLocation.Query && x.Schema.Type == "array");

            foreach (var parameter in queryParametersOfTypeArray)
            {
                if (!parameter.Style.HasValue)
                {
                    parameter.Style = ParameterStyle.Form;
                }
            }
        }
    }
}
