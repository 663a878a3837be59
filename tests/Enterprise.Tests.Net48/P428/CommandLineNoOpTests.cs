using System.Linq;
using System.Threading.Tasks;
using UiPath.PackageExplorer.Core.Models.Interfaces;
using UiPath.Studio.CommandLine.NoOpImplementations;
using UiPath.Studio.Contracts;
using Xunit;

namespace Enterprise.Tests.P428
{
    public class CommandLineNoOpTests
    {
        [Fact]
        public async Task A_headless_run_accepts_package_licences_without_asking()
        {
            Assert.True(await new NugetLicensesConfirmationService().ConfirmAsync(Enumerable.Empty<IPackageInfo>()));
        }

        [Fact]
        public async Task A_headless_run_finds_the_project_valid_with_no_failing_items()
        {
            var (result, items) = await new ProjectValidationService().ValidateProjectAsync(new ValidationSettings());

            Assert.Equal(ValidationOperationResult.Valid, result);
            Assert.Empty(items);
        }
    }
}
