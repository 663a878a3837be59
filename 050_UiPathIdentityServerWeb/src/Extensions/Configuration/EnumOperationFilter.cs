/*
 * Swagger schema filter that tags every enum schema with the x-ms-enum extension, carrying the
 * enum's type name and modelAsString set to false.
 */
using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;
using System;

namespace UiPath.IdentityServer.Web.Extensions.Configuration
{
    public class EnumOperationFilter : ISchemaFilter
    {
        public void Apply(OpenApiSchema schema, SchemaFilterContext context)
        {
            Type type = context.Type;

            if (type.IsEnum)
            {
                // Add throws if another filter has already put x-ms-enum on the same schema.
                schema.Extensions.Add("x-ms-enum", new OpenApiObject()
                {
                    ["name"] = new OpenApiString(type.Name),
                    ["modelAsString"] = new OpenApiBoolean(false)
                });
            }
        }
    }
}
