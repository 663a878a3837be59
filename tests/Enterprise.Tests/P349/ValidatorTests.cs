using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using UiPath.Common.Helpers;
using UiPath.Common.Resources;
using UiPath.Common.Validations;
using Xunit;

namespace Enterprise.Tests.P349
{
    public class ValidatorTests
    {
        [Fact]
        public void ValidatePort_ChecksRangeHttpsAndListeners()
        {
            Assert.Equal(PortStatus.BadRange, IisValidator.ValidatePort("abc", false, out var rangeError));
            Assert.Equal(Strings.PortRangeNotValid.LocalizedValue, rangeError.LocalizedValue);
            Assert.Equal(PortStatus.BadRange, IisValidator.ValidatePort("65536", false, out _));
            Assert.Equal(PortStatus.InvalidForHttps, IisValidator.ValidatePort("80", true, out _));

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
                Assert.Equal(PortStatus.PortUsedByOtherApp, IisValidator.ValidatePort(port, true, out var usedError));
                Assert.Contains($"'{port}'", usedError.LocalizedValue);
                Assert.Equal(PortStatus.Valid, IisValidator.ValidatePort(port, false, out var noError));
                Assert.True(noError.IsEmpty);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void ValidatePublicUrlAgainstCertificate_FailsForACertificateNotInTheStore()
        {
            Assert.False(IisValidator.ValidatePublicUrlAgainstCertificate("no-such-certificate", "https://site.example.org", out var error, out var warning));
            Assert.Contains("no-such-certificate", error.LocalizedValue);
            Assert.True(warning.IsEmpty);
        }

        [Fact]
        public void CertificateHelper_MatchesTheUrlHostAgainstNamesAndWildcards()
        {
            using var rsa = RSA.Create(2048);
            var request = new CertificateRequest("CN=site.example.org", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var names = new SubjectAlternativeNameBuilder();
            names.AddDnsName("*.apps.example.org");
            request.CertificateExtensions.Add(names.Build());
            using var certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));

            var helper = new CertificateHelper(certificate);

            Assert.True(helper.IsUrlDnsNameMatch("https://orchestrator.apps.example.org/path"));
            Assert.False(helper.IsUrlDnsNameMatch("https://a.b.apps.example.org"));
            Assert.False(helper.IsUrlDnsNameMatch("https://other.example.org"));
        }

        [Fact]
        public void ValidateAppPoolUserCredentials_RefusesAnAccountThatCannotLogOn()
        {
            // No Windows logon here: the logon call fails like a refused account does.
            Assert.False(IisValidator.ValidateAppPoolUserCredentials(".\\nobody", "wrong", out var error));
            Assert.Equal(Strings.UnableValidateAppPoolUser.LocalizedValue, error.LocalizedValue);
        }

        [Fact]
        public void ValidCharactersInDatabaseName_RefusesFileNameCharacters()
        {
            var validator = new SqlValidator();

            Assert.True(validator.ValidCharactersInDatabaseName("Orchestrator_1", out var noError));
            Assert.True(noError.IsEmpty);
            Assert.False(validator.ValidCharactersInDatabaseName("bad/name", out var error));
            Assert.Equal(Strings.InvalidCharactersInDatabaseName.LocalizedValue, error.LocalizedValue);
        }

        [Theory]
        [InlineData(false, 0, DatabaseState.Missing, false)]
        [InlineData(true, 0, DatabaseState.Empty, false)]
        [InlineData(true, 3, DatabaseState.NotEmpty, true)]
        public void GetDatabaseState_FollowsTheDatabaseAndItsTables(bool exists, int tables, DatabaseState expected, bool hasMessage)
        {
            var validator = new SqlValidator(new FixedSqlHelper(exists, tables));

            Assert.Equal(expected, validator.GetDatabaseState("Server=db;Database=x", out var message, "dbo"));
            Assert.Equal(hasMessage, !message.IsEmpty);
        }

        [Fact]
        public void GetDatabaseState_IsErrorWhenTheServerCannotBeAsked()
        {
            Assert.Equal(DatabaseState.Error, new SqlValidator().GetDatabaseState("not a connection string", out var message));
            Assert.Equal(Strings.SqlServerNotReachable.LocalizedValue, message.LocalizedValue);
        }

        private sealed class FixedSqlHelper : SqlHelper
        {
            private readonly bool _exists;
            private readonly int _tables;

            public FixedSqlHelper(bool exists, int tables)
            {
                _exists = exists;
                _tables = tables;
            }

            public override bool DatabaseExists(string connectionString) => _exists;

            public override int CountTables(string connectionString, string tableSchema = null) => _tables;
        }
    }
}
