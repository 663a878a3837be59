using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json.Linq;
using UiPath.Licensing.Library.Core;
using UiPath.Licensing.Library.Core.Exceptions;
using UiPath.Licensing.Library.Core.Models;
using UiPath.Licensing.Library.Extended;
using UiPath.Licensing.Library.Extended.Exceptions;
using UiPath.Licensing.Library.Extended.Implementation;
using Xunit;
using Status = UiPath.Licensing.Library.Core.OperationStatus.OperationStatus;

namespace Enterprise.Tests.P008
{
    public class LicenseProviderTests
    {
        internal class ListLogger : ILicenseLibraryLogger
        {
            public readonly List<string> Lines = new();
            public void Debug(string message) => Lines.Add(message);
            public void Info(string message) => Lines.Add(message);
            public void Warn(string message) => Lines.Add(message);
            public void Error(string message) => Lines.Add(message);
            public void Error(string message, Exception ex) => Lines.Add(message + ex.Message);
        }

        internal class MemoryStore : ILicensePersistService
        {
            public byte[] Data;
            public LicenseStorageType? Type;
            public bool Fail;

            public Task<byte[]> LoadLicenseDataAsync() => Fail ? throw new UnauthorizedAccessException("denied") : Task.FromResult(Data);

            public Task SaveLicenseDataAsync(byte[] rawData, LicenseStorageType type)
            {
                if (Fail) throw new UnauthorizedAccessException("denied");
                Data = rawData;
                Type = type;
                return Task.CompletedTask;
            }
        }

        private static Task<ILicenseProvider> Provider(ILicensePersistService store, ListLogger logger = null) =>
            new LicenseProviderFactory().CreateAsync(new TenantConfig { LicensePersistService = store, Logger = logger ?? new ListLogger(), UserName = "user-1" });

        // A certificate signed with a key of the test's own, not the licence key.
        private static string ForeignCertificate()
        {
            var header = new JwtHeader(new SigningCredentials(new RsaSecurityKey(RSA.Create(2048)), SecurityAlgorithms.RsaSha256));
            header["version"] = "1";
            header["activation"] = "1";
            var license = "{\"licenseModel\":\"USER\",\"licensingModelData\":{\"userId\":\"user-1\"},\"licenseStatus\":\"VALID\",\"endDate\":4102444800}";
            return new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(header, new JwtPayload(new[] { new Claim("license", license) })));
        }

        [Fact]
        public async Task Without_a_stored_licence_the_machine_is_unregistered_and_the_licence_jobs_refuse()
        {
            var provider = await Provider(new MemoryStore());

            Assert.Equal(RegistrationState.NoLicenseAvailable, await provider.GetRegistrationStateAsync());
            Assert.Equal(RegistrationState.NoLicenseAvailable, (await provider.GetLicenseSummaryAsync()).RegistrationState);
            Assert.Equal(Status.NotLicensed, (await Assert.ThrowsAsync<NotLicensedException>(() => provider.ReleaseOnlineLicenseAsync())).OperationStatus);
            await Assert.ThrowsAsync<NotLicensedException>(() => provider.UpdateOnlineLicenseAsync(new Dictionary<string, string>()));
            await Assert.ThrowsAsync<NotLicensedException>(() => provider.GetOfflineUpdateRequestAsync(new Dictionary<string, string>()));
            await Assert.ThrowsAsync<NotLicensedException>(() => provider.GetOfflineDeactivationTokenAsync());
            await Assert.ThrowsAsync<KeyValueStorageDeserializeException>(() => provider.GetLicenseContentAsync());
            Assert.Equal("ERR1020", provider.GetOperationStatusDescription(Status.NotLicensed).BusinessErrorCode);
        }

        [Fact]
        public async Task Offline_activation_refuses_a_certificate_not_signed_by_the_licence_key_and_stores_nothing()
        {
            var store = new MemoryStore();
            var provider = await Provider(store);

            var refused = await Assert.ThrowsAsync<UiPath.Licensing.Library.Core.Exceptions.LicenseSignatureValidationException>(() => provider.ActivateOfflineLicenseAsync(ForeignCertificate()));
            Assert.Equal(Status.LicenseSignatureValidationFailed, refused.OperationStatus);
            await Assert.ThrowsAsync<IncompatibleLicenseFormatException>(() => provider.ActivateOfflineLicenseAsync("not a certificate"));

            Assert.Null(store.Data);
            Assert.Equal(RegistrationState.NoLicenseAvailable, await provider.GetRegistrationStateAsync());
        }

        [Fact]
        public async Task Online_activation_and_allocation_go_to_the_configured_server_and_its_absence_is_refused()
        {
            var store = new MemoryStore();
            var provider = await Provider(store);

            var activation = await Assert.ThrowsAnyAsync<LicenseException>(() => provider.ActivateOnlineLicenseAsync("ABCD-EFGH-IJKL-MNOP", "a@b.c", new Dictionary<string, string>()));
            Assert.Equal(Status.ServerConnectionFailure, activation.OperationStatus);
            await Assert.ThrowsAnyAsync<LicenseException>(() => provider.AllocateOnlineLicenseAsync("a@b.c", new LicenseAllocationRequest { Product = "Studio", LicenseType = "Trial" }));
            Assert.Null(store.Data);
        }

        [Fact]
        public async Task Offline_activation_request_carries_the_code_the_user_the_machine_and_the_users_metadata()
        {
            var logger = new ListLogger();
            var provider = await Provider(new MemoryStore(), logger);

            var request = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(
                await provider.GetOfflineActivationRequestAsync("ABCD-EFGH-IJKL-MNOP", "a@b.c", new Dictionary<string, string> { ["tenant"] = "t1" }))));

            Assert.Equal("ABCD-EFGH-IJKL-MNOP", (string)request["licenseCode"]);
            Assert.Equal("a@b.c", (string)request["email"]);
            Assert.Equal("user-1", (string)request["licensingModelData"]["userId"]);
            Assert.Equal(Environment.MachineName, (string)request["licensingModelData"]["machineId"]);
            Assert.Equal("t1", (string)request["metadata"]["tenant"]);
            Assert.Equal(Environment.UserName, (string)request["metadata"]["userName"]);
            Assert.DoesNotContain(logger.Lines, l => l.Contains("IJKL-MNOP"));
        }

        [Fact]
        public async Task Stored_data_is_signed_and_altered_or_unreadable_data_counts_as_an_invalid_licence()
        {
            var store = new MemoryStore();
            var storage = new KeyValueStorage(store, new ListLogger());
            await storage.SaveDataAsync(new Dictionary<string, string> { ["k"] = "v" }, LicenseStorageType.Machine);

            var loaded = await storage.LoadDataAsync();
            Assert.Equal(LicenseStorageType.Machine, store.Type);
            Assert.Equal("v", loaded["k"]);
            Assert.True(loaded.ContainsKey(KeyValueStorage.SaltKey));
            Assert.True(loaded.ContainsKey(StartDateService.StartDateKey));

            var parts = Encoding.UTF8.GetString(store.Data).Split('.');
            parts[1] = Base64UrlEncoder.Encode("{\"k\":\"w\",\"salt\":\"" + loaded[KeyValueStorage.SaltKey] + "\"}");
            store.Data = Encoding.UTF8.GetBytes(string.Join(".", parts));
            Assert.Equal(Status.LicenseFileCorrupt, (await Assert.ThrowsAsync<KeyValueStorageDeserializeException>(() => storage.LoadDataAsync())).OperationStatus);
            Assert.Equal(RegistrationState.InvalidLicense, await (await Provider(store)).GetRegistrationStateAsync());

            // A licence content that the licence key did not sign is invalid too.
            store.Data = null;
            await storage.SaveDataAsync(new Dictionary<string, string> { [LicenseHandler.ContentKey] = ForeignCertificate() }, LicenseStorageType.User);
            Assert.Equal(RegistrationState.InvalidLicense, await (await Provider(store)).GetRegistrationStateAsync());

            store.Fail = true;
            Assert.Equal(Status.LicenseFileLoadFailure, (await Assert.ThrowsAsync<KeyValueStorageLoadException>(() => storage.LoadDataAsync())).OperationStatus);
            Assert.Equal(Status.LicenseFileSaveFailure, (await Assert.ThrowsAsync<KeyValueStorageSaveException>(() => storage.SaveDataAsync(new Dictionary<string, string>(), LicenseStorageType.User))).OperationStatus);
            Assert.Equal(RegistrationState.InvalidLicense, await (await Provider(store)).GetRegistrationStateAsync());
        }
    }
}
