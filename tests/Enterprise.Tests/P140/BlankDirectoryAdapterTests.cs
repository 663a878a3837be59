using System.Linq;
using System.Threading.Tasks;
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;
using UiPath.IdentityServer.Samples.BlankDirectoryAdapter;
using Xunit;

namespace Enterprise.Tests.P140
{
    public class BlankDirectoryAdapterTests
    {
        [Fact]
        public async Task Template_adapter_finds_nothing_and_resolves_by_entity_type()
        {
            var adapter = new BlankDirectoryAdapter();

            Assert.True(await adapter.ValidateConfigurationAsync(null));
            Assert.Empty(await adapter.SearchAsync("anyone", null, 10));
            Assert.IsType<DirectoryGroup>(await adapter.ResolveAsync("g", DirectoryEntityType.Group));
            Assert.IsType<DirectoryUser>(await adapter.ResolveByNameAsync("u", DirectoryEntityType.User));
            Assert.Empty(await adapter.GetGroupIdsMembershipAsync("u", new[] { "g" }));
            Assert.Equal("UiPath.IdentityServer.Samples.BlankDirectoryAdapter", adapter.GetAdapterInfo().Identifier);
        }
    }
}
