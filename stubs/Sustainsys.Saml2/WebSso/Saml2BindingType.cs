// Stand-in for the SAML2 library's binding type enum (the library is not served here).
namespace Sustainsys.Saml2.WebSso
{
    /// <summary>
    /// How SAML2 messages travel between the parties: the one binding the parts name.
    /// </summary>
    public enum Saml2BindingType
    {
        HttpRedirect
    }
}
