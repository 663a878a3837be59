using System.Collections.Generic;
using System.Linq;
using UiPath.Orchestrator.Packages.Bindings;
using Xunit;

namespace Enterprise.Tests.P268
{
    public class PackageResourceTests
    {
        [Fact]
        public void Declared_resource_becomes_an_entity_with_its_name_and_valued_properties()
        {
            var declared = new PackageResource
            {
                ResourceType = PackageResourceType.Queue,
                ResourceKey = "invoices",
                Comment = "incoming invoices",
                DynamicValues = new Dictionary<string, PackageResourceProperty>
                {
                    ["name"] = new PackageResourceProperty { DefaultValue = "Invoices" },
                    ["folderPath"] = new PackageResourceProperty { DefaultValue = "in_FolderPath", IsExpression = true },
                    ["description"] = new PackageResourceProperty { DefaultValue = null },
                    [" "] = new PackageResourceProperty { DefaultValue = "blank key" },
                    ["empty"] = null,
                },
            };

            var first = UiPackageResource.From(declared);
            var second = UiPackageResource.From(declared);

            Assert.Equal("Invoices", first.ResourceName);
            Assert.Equal(PackageResourceType.Queue, first.ResourceType);
            Assert.Equal("invoices", first.ResourceKey);
            Assert.Equal("incoming invoices", first.Comment);
            Assert.NotEqual(first.Key, second.Key);
            // Blank names, missing values and values without a default are left out.
            Assert.Equal(new[] { "name", "folderPath" }, first.Properties.Select(p => p.Name));
            Assert.True(first.Properties.Single(p => p.Name == "folderPath").IsExpression);
        }

        [Fact]
        public void Resource_without_a_name_value_has_no_name()
        {
            var entity = UiPackageResource.From(new PackageResource { ResourceType = PackageResourceType.Asset });

            Assert.Null(entity.ResourceName);
            Assert.Empty(entity.Properties);
        }
    }
}
