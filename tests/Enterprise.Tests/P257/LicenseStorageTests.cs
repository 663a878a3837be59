using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions.TestingHelpers;
using System.Text;
using System.Threading.Tasks;
using UiPath.Core.Licensing;
using UiPath.Licensing.Boon;
using UiPath.Licensing.Library.Core.Models;
using UiPath.Licensing.Library.Extended;
using Xunit;
using ListLogger = Enterprise.Tests.P008.LicenseProviderTests.ListLogger;

namespace Enterprise.Tests.P257
{
    public class LicenseStorageTests
    {
        private const string MachineFolder = "/machine/Licensing";
        private const string UserFolder = "/user/Licensing";
        private static readonly string MachineFile = Path.Combine(MachineFolder, "license.dat");
        private static readonly string UserFile = Path.Combine(UserFolder, "license.dat");

        private static LicenseStorage Storage(MockFileSystem fileSystem) =>
            new(fileSystem, new LocationProvider(fileSystem, new ListLogger(), new[] { MachineFolder, UserFolder }), new ListLogger());

        [Fact]
        public async Task Licence_data_is_saved_in_the_first_folder_and_temporary_data_beside_it_in_the_copy()
        {
            var fileSystem = new MockFileSystem();
            var storage = Storage(fileSystem);

            await storage.SaveLicenseDataAsync(Encoding.UTF8.GetBytes("main"), LicenseStorageType.Machine);
            await storage.SaveLicenseDataAsync(Encoding.UTF8.GetBytes("temp"), LicenseStorageType.Temporary);

            Assert.Equal("main", Encoding.UTF8.GetString(await storage.LoadLicenseDataAsync()));
            Assert.Equal("temp", fileSystem.File.ReadAllText(Path.Combine(MachineFolder, "copy_license.dat")));
        }

        [Fact]
        public async Task Loading_searches_the_folders_in_order_and_fails_when_none_holds_a_licence()
        {
            var fileSystem = new MockFileSystem(new Dictionary<string, MockFileData> { [UserFile] = new("user") });
            Assert.Equal("user", Encoding.UTF8.GetString(await Storage(fileSystem).LoadLicenseDataAsync()));

            var empty = Storage(new MockFileSystem());
            await Assert.ThrowsAsync<FileNotFoundException>(() => empty.LoadLicenseDataAsync());

            // As the licence library's store, a machine with no licence file holds no valid licence.
            var provider = await new LicenseProviderFactory().CreateAsync(new TenantConfig { LicensePersistService = empty, Logger = new ListLogger() });
            Assert.Equal(RegistrationState.InvalidLicense, await provider.GetRegistrationStateAsync());
        }

        [Fact]
        public async Task A_copied_licence_can_be_restored_then_the_copy_and_the_licence_deleted()
        {
            var fileSystem = new MockFileSystem(new Dictionary<string, MockFileData> { [MachineFile] = new("first") });
            var storage = Storage(fileSystem);

            var folder = storage.CopyLicenseData();
            fileSystem.File.WriteAllText(MachineFile, "second");
            storage.RevertLicenseData(folder);
            Assert.Equal("first", fileSystem.File.ReadAllText(MachineFile));

            storage.DeleteCopyLicenseData(folder);
            Assert.False(fileSystem.File.Exists(Path.Combine(MachineFolder, "copy_license.dat")));
            await storage.DeleteLicenseFile();
            Assert.False(fileSystem.File.Exists(MachineFile));
        }
    }
}
