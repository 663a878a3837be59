using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.NuGet;
using UiPath.PackageExplorer.Core.Models;
using UiPath.PackageExplorer.Core.Services;
using UiPath.Studio.Shell.Packaging;
using Xunit;
using Package = UiPath.NuGet.Package;

namespace Enterprise.Tests.P221
{
    public class PackagesLicensesValidatorTests
    {
        /// <summary>
        /// Installed packages (the default packages folder), deployed ones and one feed, as the validator's factories
        /// would find them.
        /// </summary>
        private sealed class Setup : System.IDisposable
        {
            private readonly TempFolder _temp = new();
            public string Installed { get; }
            public string Deployed { get; }
            public string Feed { get; }
            public MemorySettingsService Settings { get; } = new();
            public AnsweringConfirmationService Confirmation { get; } = new();
            public NoPerformanceLog PerformanceLog { get; } = new();

            public Setup()
            {
                Installed = _temp.Sub("installed");
                Deployed = _temp.Sub("deployed");
                Feed = _temp.Sub("feed");
                Nupkg.Make(Installed, "Lic.One", "1.0.0", requireLicenseAcceptance: true);
                Nupkg.Make(Installed, "Lic.One", "2.0.0", requireLicenseAcceptance: true);
                Nupkg.Make(Installed, "Free.Two", "1.0.0");
                Nupkg.Make(Installed, "Deployed.Three", "1.0.0", requireLicenseAcceptance: true);
                Nupkg.Make(Deployed, "Deployed.Three", "1.0.0", requireLicenseAcceptance: true);
                Nupkg.Make(Feed, "Remote.Four", "1.0.0", requireLicenseAcceptance: true);
            }

            public PackagesLicensesValidator Validator() => new(
                path => new SingleFeedSearchService(path == InstallPackageCommand.DefaultPackagesFolder ? Installed : path),
                () => new AllDependenciesSearchService(new[] { new SingleFeedSearchService(Feed) }),
                Confirmation,
                Settings,
                PerformanceLog,
                new FixedPathConstants { LocalPackagesFolder = Deployed });

            public void Dispose() => _temp.Dispose();
        }

        private static readonly Package[] Packages =
        {
            new("Lic.One", "1.0.0"), new("Free.Two", "1.0.0"), new("Deployed.Three", "1.0.0"),
            new("Remote.Four", "1.0.0"), new("Missing.Five", "1.0.0"),
        };

        [Fact]
        public async Task Accepting_asks_only_for_undeployed_licences_and_remembers_every_package_that_needs_no_question()
        {
            using var setup = new Setup();

            setup.Confirmation.Answer = true;
            Assert.True(await setup.Validator().ValidatePackagesLicensesAsync(Packages, null, CancellationToken.None));

            Assert.Equal(new[] { "Lic.One", "Remote.Four" }, setup.Confirmation.Asked.Single().Select(p => p.Id).OrderBy(id => id));
            Assert.Equal(new[] { "Deployed.Three 1.0.0", "Free.Two 1.0.0", "Lic.One 1.0.0", "Remote.Four 1.0.0" },
                setup.Settings.GetSettingObject<AcceptedLicenseAgreement>().Packages.Select(p => $"{p.Id} {p.Version}").OrderBy(s => s));
            Assert.Equal(new[] { "ValidatePackagesLicensesAsync" }, setup.PerformanceLog.Tracked);

            // Accepted before: no question; a new version of an accepted package is asked about again.
            Assert.True(await setup.Validator().ValidatePackagesLicensesAsync(Packages, null, CancellationToken.None));
            Assert.Single(setup.Confirmation.Asked);
            Assert.True(await setup.Validator().ValidatePackagesLicensesAsync(new[] { new Package("Lic.One", "2.0.0") }, null, CancellationToken.None));
            Assert.Equal("2.0.0", setup.Confirmation.Asked.Last().Single().Version);
        }

        [Fact]
        public async Task No_answer_refuses_and_stores_nothing()
        {
            using var setup = new Setup();

            setup.Confirmation.Answer = null;

            Assert.False(await setup.Validator().ValidatePackagesLicensesAsync(Packages, null, CancellationToken.None));
            Assert.Null(setup.Settings.GetSettingObject<AcceptedLicenseAgreement>());
        }
    }
}
