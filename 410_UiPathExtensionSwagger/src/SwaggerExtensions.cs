/*
 * Chainable helpers that configure Swashbuckle's SwaggerGenOptions and return the same instance.
 * One helper registers a document, and two others rewrite version data on documents already
 * registered when they run, so call them after every SwaggerDoc registration. The remaining
 * helpers register operation filters that drop non-JSON content types wherever JSON is also
 * offered. A null version falls back to the default version constant.
 */
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Interfaces;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace UiPath.Extension.Swagger
{
    public static class SwaggerExtensions
    {
        public static SwaggerGenOptions WithSwaggerDoc(this SwaggerGenOptions swaggerGenOptions, string name, string title, string? version = null)
        {
            swaggerGenOptions.SwaggerDoc(name, new OpenApiInfo
            {
                Title = title, Version = version ?? Constants.DefaultVersion,
            });
            return swaggerGenOptions;
        }

        public static SwaggerGenOptions WithUiPathStandardVersion(this SwaggerGenOptions swaggerGenOptions, string? version = null)
        {
            foreach (var docName in swaggerGenOptions.SwaggerGeneratorOptions.SwaggerDocs.Keys)
            {
                // Overwrites each registered document's Version; with a null argument every
                // document gets 1.0.0.
                swaggerGenOptions.SwaggerGeneratorOptions.SwaggerDocs[docName].Version = version ?? Constants.DefaultVersion;
            }

            return swaggerGenOptions;
        }

        public static SwaggerGenOptions WithUiPathVersionExtension(this SwaggerGenOptions swaggerGenOptions, string? version = null)
        {
            // Every document that receives the extension shares this one OpenApiString instance.
            var versionAsOpenApiString = new OpenApiString(version ?? Constants.DefaultVersion);
            var uiPathExtension = new Dictionary<string, IOpenApiExtension>
            {
                ["x-uipath-version"] = versionAsOpenApiString
            };
            
            foreach (var docName in swaggerGenOptions.SwaggerGeneratorOptions.SwaggerDocs.Keys)
            {
                var existingExtensions = swaggerGenOptions.SwaggerGeneratorOptions.SwaggerDocs[docName].Extensions;
                if (existingExtensions == null)
                {
                    // Documents with no extensions dictionary all receive this same dictionary
                    // instance.
                    swaggerGenOptions.SwaggerGeneratorOptions.SwaggerDocs[docName].Extensions = uiPathExtension;
                }
                else
                {
                    // Indexer assignment adds or replaces the key, so repeated calls leave one
                    // entry holding the latest version.
                    existingExtensions[Constants.UiPathVersionTagName] = versionAsOpenApiString;
                }
            }

            return swaggerGenOptions;
        }

        public static SwaggerGenOptions WithUiPathNormalization(this SwaggerGenOptions swaggerGenOptions)
        {
            // Same effect as calling the two single-filter helpers below together.
            swaggerGenOptions.OperationFilter<RequestBodyContentTypeApplicationJson>();            
            swaggerGenOptions.OperationFilter<ResponseContentTypeFilter>();
            return swaggerGenOptions;
        }

        public static SwaggerGenOptions WithRequestBodyContentTypeApplicationJson(this SwaggerGenOptions swaggerGenOptions)
        {
            swaggerGenOptions.OperationFilter<RequestBodyContentTypeApplicationJson>();
            return swaggerGenOptions;
        }

        public static SwaggerGenOptions WithResponseContentTypeApplicationJson(this SwaggerGenOptions swaggerGenOptions)
        {
            swaggerGenOptions.OperationFilter<ResponseContentTypeFilter>();
            return swaggerGenOptions;
        }
    }

}
