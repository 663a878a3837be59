using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Enterprise.Tests.P425
{
    public class ConfigProtectorTests : IDisposable
    {
        private readonly string _dir = Directory.CreateTempSubdirectory("p425").FullName;
        private string Input => Path.Combine(_dir, "appsettings.json");
        private string Output => Path.Combine(_dir, "encrypted.json");

        public ConfigProtectorTests()
        {
            using var rsa = RSA.Create(2048);
            var request = new CertificateRequest("CN=config-protector", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using var certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
            var pfx = Path.Combine(_dir, "signing.pfx");
            File.WriteAllBytes(pfx, certificate.Export(X509ContentType.Pfx, "pw"));
            var settings = new JObject
            {
                ["AppSettings"] = new JObject
                {
                    ["SigningCredentialSettings"] = JObject.FromObject(new { FileLocation = new { SigningCredential = new { FilePath = pfx, Password = "pw" } } }),
                    ["SecureStoreConfigurations"] = JArray.FromObject(new[] { new { Context = "store-context" } }),
                },
                ["ConnectionStrings"] = new JObject { ["DefaultConnection"] = "Server=db", ["ExternalAuditConnection"] = "" },
                ["Jwt"] = new JObject { ["Keys"] = new JArray("k1", "k2") },
                ["Custom"] = new JObject { ["Secret"] = "mine" },
            };
            File.WriteAllText(Input, settings.ToString());
        }

        public void Dispose() => Directory.Delete(_dir, true);

        // The compiled entry point: the same Main that `dotnet run` starts.
        private static int RunProgram(params string[] args) =>
            (int)typeof(UiPath.ConfigProtector.Program).Assembly.EntryPoint!.Invoke(null, new object[] { args })!;

        [Fact]
        public void EncryptThenDecrypt_TransformsDefaultListAndGivenKeysAndRestoresThem()
        {
            Assert.Equal(0, RunProgram("--pe", "-f", Input, "-o", Output, "-k", "Custom.Secret"));

            var encrypted = JObject.Parse(File.ReadAllText(Output));
            Assert.NotEqual("Server=db", (string)encrypted["ConnectionStrings"]!["DefaultConnection"]);
            Assert.Equal("", (string)encrypted["ConnectionStrings"]!["ExternalAuditConnection"]);
            Assert.NotEqual("k1", (string)encrypted["Jwt"]!["Keys"]![0]);
            Assert.NotEqual("store-context", (string)encrypted["AppSettings"]!["SecureStoreConfigurations"]![0]!["Context"]);
            Assert.NotEqual("mine", (string)encrypted["Custom"]!["Secret"]);
            Assert.NotNull(encrypted["ConfigEncryptionSettings"]!["EncryptedKey"]);
            Assert.Contains("Server=db", File.ReadAllText(Input));

            // Decrypting in place (no output given) rewrites the file itself.
            Assert.Equal(0, RunProgram("--de", "-f", Output, "-k", "Custom.Secret"));

            var decrypted = JObject.Parse(File.ReadAllText(Output));
            Assert.Equal("Server=db", (string)decrypted["ConnectionStrings"]!["DefaultConnection"]);
            Assert.Equal("k2", (string)decrypted["Jwt"]!["Keys"]![1]);
            Assert.Equal("store-context", (string)decrypted["AppSettings"]!["SecureStoreConfigurations"]![0]!["Context"]);
            Assert.Equal("mine", (string)decrypted["Custom"]!["Secret"]);
            Assert.Null(decrypted["ConfigEncryptionSettings"]);
        }

        [Fact]
        public void Refusals_ExitWithFailureAndLeaveTheFileAlone()
        {
            Assert.Equal(0, RunProgram("--pe", "-f", Input));
            var encrypted = File.ReadAllText(Input);

            Assert.Equal(-1, RunProgram("--pe", "-f", Input));
            Assert.Equal(-1, RunProgram("-f", Input));
            Assert.Equal(-1, RunProgram("--de", "-f", Input, "--no-such-option"));
            Assert.Equal(-1, RunProgram("--de", "-f", Path.Combine(_dir, "missing.json")));
            Assert.Equal(encrypted, File.ReadAllText(Input));
        }

        [Fact]
        public void Encrypting_a_file_with_none_of_the_keys_still_marks_it_encrypted()
        {
            var signingOnly = new JObject { ["AppSettings"] = new JObject { ["SigningCredentialSettings"] = JObject.Parse(File.ReadAllText(Input))["AppSettings"]!["SigningCredentialSettings"] } };
            File.WriteAllText(Input, signingOnly.ToString());

            Assert.Equal(0, RunProgram("--pe", "-f", Input));
            Assert.NotNull(JObject.Parse(File.ReadAllText(Input))["ConfigEncryptionSettings"]);
        }
    }
}
