/*
 * Options holding the path of a fallback SAML2 configuration file.
 */
namespace UiPath.IdentityServer.Web.Options
{
    public class FallbackSaml2Options
    {
        public string ConfigFile { get; set; }
    }
}
