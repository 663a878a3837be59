/*
 * A Swashbuckle operation filter that copies the first SwaggerOperationAttribute found on a
 * controller action into the generated OpenAPI operation. At construction it snapshots every
 * public property of ApplicationConfiguration by name. When Apply runs, it substitutes those
 * values into the attribute's description, so the generated docs can show configured values.
 * Summary and deprecation are copied unchanged.
 */
using System;
using System.Collections.Generic;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;
using UiPath.TestManagementHub.Common.Configurations;
using Microsoft.Extensions.Options;
using Microsoft.AspNetCore.Mvc.Controllers;
using System.Reflection;
using System.Linq;
using UiPath.TestManagementHub.Common.Attributes;

namespace UiPath.TestManagementHub.WebAPI.Filters
{
    public class ApplySwaggerOperationAttributeFilter : IOperationFilter
    {
        private readonly IDictionary<string, dynamic> _applicationConfigs = new Dictionary<string, dynamic>();

        public ApplySwaggerOperationAttributeFilter(IOptions<ApplicationConfiguration> applicationCofiguration)
        {
            if (applicationCofiguration == null)
                throw new ArgumentNullException(nameof(applicationCofiguration));

            var options = applicationCofiguration.Value;
            var properties = options.GetType().GetProperties();

            foreach (var prop in properties)
            {
                // Null property values are stored as string.Empty, so the later ToString call
                // never meets a null.
                _applicationConfigs[prop.Name] = prop.GetValue(options) ?? string.Empty;
            }
        }
        public void Apply(OpenApiOperation operation, OperationFilterContext context)
        {
                // Only controller actions carry a MethodInfo to inspect; other kinds of endpoint
                // are left as Swashbuckle generated them.
                if (context.ApiDescription.ActionDescriptor is ControllerActionDescriptor attribute)
                {
                    var methodinfo = attribute.MethodInfo;
                    // Passing true also picks up the attribute from base methods that this action
                    // overrides. When several attributes are found, only the first one returned is
                    // applied.
                    var attrs = methodinfo.GetCustomAttributes(typeof(SwaggerOperationAttribute), true);
                    if (attrs.Any())
                    {
                        if (attrs.First() is SwaggerOperationAttribute attribute1)
                        {
                            operation.Description = ReplaceApplicationConfigurationValues(attribute1.Description);
                            operation.Summary = attribute1.Summary;
                            operation.Deprecated = attribute1.IsDeprecated;
                        }
                    }
                }
        }

        private string ReplaceApplicationConfigurationValues(string propValue)
        {
            foreach (var prop in _applicationConfigs)
            {
                // Each property name in braces is replaced in turn. For example, with a property
                // named Foo holding "abc", "See {Foo}" becomes "See abc". Placeholders that match
                // no property stay as written.
                propValue = propValue.Replace("{" + prop.Key + "}", prop.Value.ToString());
            }

            return propValue;
        }
    }
}
