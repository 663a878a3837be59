using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Linq;
using UiPath.ConfigCrypto.Provider;
using Xunit;

namespace Enterprise.Tests.P232
{
    public class ConfigCryptoProviderTests : IDisposable
    {
        private const string Password = "pfx-password";
        private readonly string _pfxPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pfx");
        private readonly string _thumbprint;

        public ConfigCryptoProviderTests()
        {
            using var rsa = RSA.Create(2048);
            var request = new CertificateRequest("CN=config-crypto", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using var certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
            File.WriteAllBytes(_pfxPath, certificate.Export(X509ContentType.Pfx, Password));
            _thumbprint = certificate.Thumbprint;
        }

        public void Dispose() => File.Delete(_pfxPath);

        private IConfigCryptoProvider Resolve(Dictionary<string, string> settings)
        {
            var configuration = new ConfigurationBuilder().AddInMemoryCollection(settings).Build();
            var services = new ServiceCollection().AddLogging();
            services.AddConfigCrypto(configuration);
            return services.BuildServiceProvider().GetRequiredService<IConfigCryptoProvider>();
        }

        private Dictionary<string, string> FileSettings() => new Dictionary<string, string>
        {
            ["AppSettings:SigningCredentialSettings:FileLocation:SigningCredential:FilePath"] = _pfxPath,
            ["AppSettings:SigningCredentialSettings:FileLocation:SigningCredential:Password"] = Password,
        };

        [Fact]
        public void AddConfigCrypto_WithoutSigningSettingsPassesValuesThrough()
        {
            var provider = Resolve(new Dictionary<string, string>());

            Assert.IsType<NullConfigCryptoProvider>(provider);
            Assert.Equal("secret", provider.SymmetricEncrypt("secret"));
        }

        [Fact]
        public void EncryptedDocument_IsDecryptedByAProviderReadingItsEncryptionSettings()
        {
            var encrypting = Resolve(FileSettings());
            var cipher = encrypting.SymmetricEncrypt("Server=db;Password=p");
            var document = (JObject)encrypting.ChangeConfiguration(new JObject(), isEncrypt: true);

            Assert.NotEqual("Server=db;Password=p", cipher);
            Assert.Equal(_thumbprint, (string)document["ConfigEncryptionSettings"]["Thumbprint"]);

            var settings = FileSettings();
            settings["ConfigEncryptionSettings:Thumbprint"] = (string)document["ConfigEncryptionSettings"]["Thumbprint"];
            settings["ConfigEncryptionSettings:EncryptedKey"] = (string)document["ConfigEncryptionSettings"]["EncryptedKey"];
            var decrypting = Resolve(settings);

            Assert.Equal("Server=db;Password=p", decrypting.SymmetricDecrypt(cipher));
            Assert.Equal(string.Empty, decrypting.SymmetricDecrypt(""));
            Assert.Null(((JObject)decrypting.ChangeConfiguration(document, isEncrypt: false))["ConfigEncryptionSettings"]);
        }

        [Fact]
        public void Construction_FailsForAnotherThumbprintOrNoCertificateSource()
        {
            var encryption = Options.Create(new ConfigEncryptionSettings { Thumbprint = "00" });
            var fileSettings = Options.Create(new SigningCredentialSettings
            {
                FileLocation = new SigningCredentialFiles { SigningCredential = new SigningCredentialFile { FilePath = _pfxPath, Password = Password } },
            });

            Assert.Throws<InvalidOperationException>(() => new ConfigCryptoProvider(NullLogger<ConfigCryptoProvider>.Instance, fileSettings, encryption));
            Assert.Throws<InvalidOperationException>(() => new ConfigCryptoProvider(NullLogger<ConfigCryptoProvider>.Instance, Options.Create(new SigningCredentialSettings()), encryption));
        }

        [Fact]
        public void SymmetricDecrypt_WithoutAStoredKeyFails()
        {
            var provider = Resolve(FileSettings());

            Assert.ThrowsAny<Exception>(() => provider.SymmetricDecrypt(provider.SymmetricEncrypt("x")));
        }
    }
}
