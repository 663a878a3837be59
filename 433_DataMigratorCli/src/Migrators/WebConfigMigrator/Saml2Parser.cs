using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;
using DataMigrator.Cli.Migrators.ConfigMigrator;
using Serilog;
using Sustainsys.Saml2.WebSso;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace DataMigrator.Cli.Migrators.WebConfigMigrator;

/// <summary>
/// Reads the saml2 library's configuration section (its first identity provider, that provider's
/// signing certificate and the first service certificate) into the settings stored with a SAML2
/// external identity provider.
/// </summary>
public class Saml2Parser : BaseConfigParser
{
    protected override string Section => "sustainsys.saml2";

    public Saml2ProviderSettings Saml2ProviderSetting { get; private set; }

    public Saml2Parser(ILogger logger)
        : base(logger)
    {
    }

    protected override void ParseSection(XElement element)
    {
        var identityProvider = Child(Child(element, "identityProviders"), "add")
            ?? throw new InvalidOperationException("The saml2 section has no identity provider.");

        Saml2ProviderSetting = new Saml2ProviderSettings
        {
            IdentityProviderEntityId = Attribute(identityProvider, "entityId"),
            SingleSignOnServiceUrl = Attribute(identityProvider, "signOnUrl"),
            AllowUnsolicitedAuthnResponse = bool.TryParse(Attribute(identityProvider, "allowUnsolicitedAuthnResponse"), out var allow) && allow,
            Saml2BindingType = Attribute(identityProvider, "binding") is { } binding
                ? Enum.Parse<Saml2BindingType>(binding, true)
                : Saml2BindingType.HttpRedirect,
            SigningCertificateLocation = ParseCertificate(Child(identityProvider, "signingCertificate")),
            ServiceCertificateLocation = ParseCertificate(Child(Child(element, "serviceCertificates"), "add")),
        };
    }

    private static X509CertificateLocation ParseCertificate(XElement certificate)
    {
        if (certificate == null)
        {
            return null;
        }

        return new X509CertificateLocation
        {
            StoreName = Attribute(certificate, "storeName") is { } storeName ? Enum.Parse<StoreName>(storeName, true) : null,
            StoreLocation = Attribute(certificate, "storeLocation") is { } storeLocation ? Enum.Parse<StoreLocation>(storeLocation, true) : null,
            ThumbPrint = Attribute(certificate, "findValue"),
            Filename = Attribute(certificate, "fileName"),
        };
    }

    private static XElement Child(XElement element, string name)
        => element?.Elements().FirstOrDefault(e => e.Name.LocalName.Equals(name, StringComparison.OrdinalIgnoreCase));

    private static string Attribute(XElement element, string name)
        => element.Attributes().FirstOrDefault(a => a.Name.LocalName.Equals(name, StringComparison.OrdinalIgnoreCase))?.Value;
}
