/*
 * Defines host name constants for the alpha and staging sites, plus short three-letter codes for
 * alpha, staging and production.
 */
namespace UiPath.Studio.Plugin.Workflow.Autopilot.Everywhere.Utils;

internal static class EnvironmentConstants
{
    public const string ALPHA_URL = "alpha.uipath.com";
    public const string STAGING_URL = "staging.uipath.com";
    public const string ALPHA_ENV = "alp";
    public const string STAGING_ENV = "stg";
    public const string PROD_ENV = "prd";
}
