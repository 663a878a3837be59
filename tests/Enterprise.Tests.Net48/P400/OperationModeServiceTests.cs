using Moq;
using UiPath.ClipboardAI.Services;
using UiPath.ClipboardAI.Services.CommandLine;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using Xunit;

namespace Enterprise.Tests.P400
{
    /// <summary>The operation mode from the command line, and a standalone start's organization and tenant from the registry.</summary>
    public class OperationModeServiceTests
    {
        [Theory]
        [InlineData("org", "tenant", true)]
        [InlineData("org", " ", false)]
        [InlineData(null, "tenant", false)]
        public void A_standalone_start_has_an_organization_only_where_the_registry_names_both_it_and_the_tenant(string organization, string tenant, bool expected)
        {
            var registry = new Mock<IWindowsRegistryService>();
            registry.Setup(r => r.GetClipboardAIOrgTenant()).Returns((organization, tenant));
            var commandLine = new CommandLineManager();
            Assert.True(commandLine.Parse(new string[0]));

            var service = new OperationModeService(registry.Object);
            service.Initialize(new ServiceInitializerContext { CommandLine = commandLine });

            Assert.False(service.IsIntegrated);
            Assert.Equal(expected, service.IsStandaloneWithOrgTenant);
            Assert.Equal((organization, tenant), service.GetStandaloneOrgTenant());
        }
    }
}
