using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Enterprise.Tests.P404
{
    public class ConfigProtectorTests : IDisposable
    {
        private readonly string _dir = Directory.CreateTempSubdirectory("p404").FullName;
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
                },
                ["ConnectionStrings"] = new JObject { ["DefaultConnection"] = "Server=db", ["ExternalAuditConnection"] = " " },
                ["OrchestratorSqlClientSettings"] = new JObject { ["ConnectionString"] = "Server=orch" },
                ["LedgerConfiguration"] = new JObject
                {
                    ["Subscribers"] = new JArray(new JObject { ["Name"] = "none" }, new JObject { ["ConnectionString"] = "Server=ledger" }),
                },
            };
            File.WriteAllText(Input, settings.ToString());
        }

        public void Dispose() => Directory.Delete(_dir, true);

        // The compiled entry point: the same Main that `dotnet run` starts.
        private static int RunProgram(params string[] args) =>
            (int)typeof(global::ConfigProtector.Program).Assembly.EntryPoint!.Invoke(null, new object[] { args })!;

        [Fact]
        public void EncryptThenDecrypt_TransformsEachKnownConnectionStringAndRestoresIt()
        {
            Assert.Equal(0, RunProgram("--pe", "-f", Input, "-o", Output));

            var encrypted = JObject.Parse(File.ReadAllText(Output));
            Assert.NotEqual("Server=db", (string)encrypted["ConnectionStrings"]!["DefaultConnection"]);
            Assert.Equal(" ", (string)encrypted["ConnectionStrings"]!["ExternalAuditConnection"]);
            Assert.NotEqual("Server=orch", (string)encrypted["OrchestratorSqlClientSettings"]!["ConnectionString"]);
            Assert.Null(encrypted["LedgerConfiguration"]!["Subscribers"]![0]!["ConnectionString"]);
            Assert.NotEqual("Server=ledger", (string)encrypted["LedgerConfiguration"]!["Subscribers"]![1]!["ConnectionString"]);
            Assert.False(string.IsNullOrEmpty((string)encrypted["ConfigEncryptionSettings"]!["EncryptedKey"]));
            Assert.False(string.IsNullOrEmpty((string)encrypted["ConfigEncryptionSettings"]!["Thumbprint"]));
            Assert.Contains("Server=db", File.ReadAllText(Input));

            // With no output given the file is decrypted in place.
            Assert.Equal(0, RunProgram("--de", "-f", Output));

            var decrypted = JObject.Parse(File.ReadAllText(Output));
            Assert.Equal("Server=db", (string)decrypted["ConnectionStrings"]!["DefaultConnection"]);
            Assert.Equal("Server=orch", (string)decrypted["OrchestratorSqlClientSettings"]!["ConnectionString"]);
            Assert.Equal("Server=ledger", (string)decrypted["LedgerConfiguration"]!["Subscribers"]![1]!["ConnectionString"]);
            Assert.Null(decrypted["ConfigEncryptionSettings"]);
        }

        [Fact]
        public void Refusals_EndWithFailureCodeAndWriteNothing()
        {
            var before = File.ReadAllText(Input);
            Assert.Equal(-1, RunProgram("-f", Input));
            Assert.Equal(-1, RunProgram("--de", "-f", Input));
            Assert.Equal(-1, RunProgram("--pe", "-f", Path.Combine(_dir, "missing.json")));
            Assert.Equal(-1, RunProgram("--pe", "--unknown", "-f", Input));
            Assert.Equal(before, File.ReadAllText(Input));
            Assert.False(File.Exists(Output));

            Assert.Equal(0, RunProgram("--pe", "-f", Input));
            var encrypted = File.ReadAllText(Input);
            Assert.Equal(-1, RunProgram("--pe", "-f", Input));
            Assert.Equal(encrypted, File.ReadAllText(Input));
        }
    }
}
