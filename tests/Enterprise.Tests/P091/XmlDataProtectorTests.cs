using System;
using System.Security.Cryptography;
using System.Xml.Linq;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.WebApiCommon.DataProtection;
using Xunit;

namespace Enterprise.Tests.P091;

public class XmlDataProtectorTests
{
    private static XmlDataProtector Protector(byte[] key) => new(NullLogger<XmlDataProtector>.Instance,
        new ConfigFileKeyProvider(Options.Create(new SecurityConfiguration { DataEncryptionKey = Convert.ToBase64String(key) })));

    [Fact]
    public void Key_ring_element_is_encrypted_and_comes_back_with_the_same_key_only()
    {
        var key = RandomNumberGenerator.GetBytes(32);
        var secret = new XElement("key", new XElement("masterKey", "s3cr3t-value"));

        var encrypted = Protector(key).Encrypt(secret);

        Assert.Equal(typeof(XmlDataProtector), encrypted.DecryptorType);
        Assert.DoesNotContain("s3cr3t-value", encrypted.EncryptedElement.ToString());
        Assert.Equal(secret.ToString(), Protector(key).Decrypt(encrypted.EncryptedElement).ToString());
        Assert.ThrowsAny<Exception>(() => Protector(RandomNumberGenerator.GetBytes(32)).Decrypt(encrypted.EncryptedElement));
    }
}
