using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Enterprise.Tests.P358;
using UiPath.Orchestrator.Packages.Bindings;
using UiPath.Orchestrator.Packages.Metadata;
using Xunit;

namespace Enterprise.Tests.P090
{
    public class PackageResourceManagerTests
    {
        [Fact]
        public async Task Saving_bindings_replaces_the_package_resources_and_stores_their_values()
        {
            var resources = new MemoryRepository<UiPackageResource>();
            var properties = new MemoryRepository<UiPackageResourceProperty>();
            var manager = new PackageResourceManager(resources, properties);
            var metadata = new UiPackageMetadata { Id = 4, TenantId = 3, CreatorUserId = 9 };
            resources.Rows.Add(new UiPackageResource { Id = 100, PackageMetadataId = 4 });
            resources.Rows.Add(new UiPackageResource { Id = 101, PackageMetadataId = 5 });

            await manager.SetPackageResourcesAsync(metadata, new BindingsMetadata
            {
                Resources = new List<PackageResource>
                {
                    new PackageResource
                    {
                        ResourceKey = "queue-1",
                        DynamicValues = new Dictionary<string, PackageResourceProperty>
                        {
                            [PackageResource.NamePropertyName] = new PackageResourceProperty { DefaultValue = "Orders" },
                            ["folder"] = new PackageResourceProperty { DefaultValue = "Shared" },
                            ["empty"] = new PackageResourceProperty(),
                        },
                    },
                },
            });

            Assert.DoesNotContain(resources.Rows, r => r.Id == 100);
            var saved = resources.Rows.Single(r => r.PackageMetadataId == 4);
            Assert.Equal(("Orders", 3, 9L), (saved.ResourceName, saved.TenantId, saved.CreatorUserId.Value));
            Assert.Equal(new[] { "folder", "name" }, properties.Rows.Select(p => p.Name).OrderBy(n => n));
            Assert.All(properties.Rows, p => Assert.Equal((saved.Id, 3), (p.PackageResourceId, p.TenantId)));

            await manager.SetPackageResourcesAsync(metadata, null);

            Assert.DoesNotContain(resources.Rows, r => r.PackageMetadataId == 4);
            Assert.Contains(resources.Rows, r => r.Id == 101);
        }
    }
}
