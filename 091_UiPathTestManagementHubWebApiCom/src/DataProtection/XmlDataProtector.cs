/*
 * Encrypts and decrypts data protection key XML using the AES-based protection inherited from
 * DefaultDataProtector, and is installed as the key manager's XmlEncryptor. Encrypt serializes the
 * element without formatting, protects it, and wraps the base64 IV and ciphertext in an
 * "encryptedKey" element. Decrypt reads the "iv" and "value" children back, unprotects the bytes
 * and reparses the XML. Both methods block on the async base calls.
 */
using System;
using System.Threading;
using System.Xml.Linq;
using Microsoft.AspNetCore.DataProtection.XmlEncryption;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Security.DataProtection;

namespace UiPath.TestManagementHub.WebApiCommon.DataProtection;

public class XmlDataProtector : DefaultDataProtector, IXmlEncryptor, IXmlDecryptor
{
    public XmlDataProtector(ILogger<XmlDataProtector> logger, IKeyProvider encryptionKeyProvider): base(logger, encryptionKeyProvider)
    {
    }

    /// <summary>
    /// DI requires this constructor
    /// </summary>
    public XmlDataProtector(IServiceProvider serviceProvider)
        : base(serviceProvider.GetService<ILogger<XmlDataProtector>>(), serviceProvider.GetService<IKeyProvider>())
    {
    }

    /// <summary>
    /// Encrypts the secret value using the AES key
    /// </summary>
    public EncryptedXmlInfo Encrypt(XElement plaintextElement)
    {
        if (plaintextElement is null)
        {
            throw new ArgumentNullException(nameof(plaintextElement));
        }

        // Blocks on the async call. ProtectIvAsync returns the ciphertext together with the IV it
        // used, and that IV must be stored to decrypt later.
        var (encryptedData, ivBytes) = ProtectIvAsync(plaintextElement.ToString(SaveOptions.DisableFormatting)).GetAwaiter().GetResult();

        var encryptedElement = new XElement("encryptedKey",
            new XComment(" This key is encrypted with XmlDataProtector. "),
            new XElement("iv", Convert.ToBase64String(ivBytes)),
            new XElement("value", Convert.ToBase64String(encryptedData)));

        // Naming this type as the decryptor lets the framework construct it, through the
        // IServiceProvider constructor, when the stored key is read back.
        return new EncryptedXmlInfo(encryptedElement, typeof(XmlDataProtector));
    }

    /// <summary>
    /// Decrypts the secret value using the AES key
    /// </summary>
    public XElement Decrypt(XElement encryptedElement)
    {
        if (encryptedElement == null)
        {
            throw new ArgumentNullException(nameof(encryptedElement));
        }

        Logger.LogInformation("Decrypting secret element using XmlDataProtector.");

        try
        {
            // A missing "iv" or "value" child casts to null, which makes FromBase64String throw.
            // That exception is logged below and rethrown.
            var ivBytes = Convert.FromBase64String((string)encryptedElement.Element("iv"));
            var encryptedBytes = Convert.FromBase64String((string)encryptedElement.Element("value"));

            var decryptedValue = UnprotectAsync(encryptedBytes, ivBytes, CancellationToken.None).GetAwaiter().GetResult();

            // The decrypted text must be exactly one XML element, or Parse throws.
            return XElement.Parse(decryptedValue);
        }
        catch (Exception e)
        {
            Logger.LogError(e, "An exception occurred while trying to decrypt the element.");
            throw;
        }
    }
}
