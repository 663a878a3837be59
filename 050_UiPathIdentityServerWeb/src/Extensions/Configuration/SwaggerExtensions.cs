using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.OpenApi.Models;

namespace UiPath.IdentityServer.Web.Extensions.Configuration
{
    internal static class SwaggerExtensions
    {
        /// <summary>
        /// The "v1" API document that the Swagger page serves, with the annotations, the enum and
        /// array-in-query filters, and bearer tokens for its calls.
        /// </summary>
        internal static IServiceCollection AddSwagger(this IServiceCollection services)
        {
            return services.AddSwaggerGen(options =>
            {
                options.SwaggerDoc("v1", new OpenApiInfo { Title = "IS4 V1", Version = "v1" });
                options.EnableAnnotations();
                options.SchemaFilter<EnumOperationFilter>();
                options.OperationFilter<ArrayInQueryParametersFilter>();
                options.CustomSchemaIds(type => type.FullName);
                options.AddSecurityDefinition("Bearer", new OpenApiSecurityScheme
                {
                    Type = SecuritySchemeType.Http,
                    Scheme = "bearer",
                    BearerFormat = "JWT",
                    In = ParameterLocation.Header
                });
                options.AddSecurityRequirement(new OpenApiSecurityRequirement
                {
                    {
                        new OpenApiSecurityScheme { Reference = new OpenApiReference { Type = ReferenceType.SecurityScheme, Id = "Bearer" } },
                        new List<string>()
                    }
                });
            });
        }
    }
}
