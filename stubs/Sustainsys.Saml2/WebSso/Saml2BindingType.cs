// Stand-in for the SAML2 library's binding type enum (the library is not served here).
namespace Sustainsys.Saml2.WebSso
{
    /// <summary>
    /// How SAML2 messages travel between the parties: the bindings that the parts name or read
    /// from a configuration.
    /// </summary>
    public enum Saml2BindingType
    {
        HttpRedirect,
        HttpPost
    }
}
