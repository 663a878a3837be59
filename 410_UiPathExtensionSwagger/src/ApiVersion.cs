/*
 * Returns the API version named by an environment variable, or the default when unset.
 */
using System;

namespace UiPath.Extension.Swagger
{
    internal static class ApiVersion
    {
        public static string GetSwaggerApiVersion()
        {
            return Environment.GetEnvironmentVariable(Constants.SwaggerApiVersion) ?? Constants.DefaultVersion;
        }
    }
}
