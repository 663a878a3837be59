/*
 * Shared constants: fallback version, environment variable name, and key of the version extension.
 */
namespace UiPath.Extension.Swagger
{
    internal static class Constants
    {
        public const string DefaultVersion = "1.0.0";
        public const string SwaggerApiVersion = "UIPATH_SWAGGER_API_VERSION";
        public const string UiPathVersionTagName = "x-uipath-version";
    }
}
