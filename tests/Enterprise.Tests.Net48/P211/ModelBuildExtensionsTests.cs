using System.Data.Entity;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Infrastructure.Annotations;
using System.Linq;
using UiPath.Platform.DatabaseOperations.DataMigration.EntityFramework;
using Xunit;

namespace Enterprise.Tests.Net48.P211
{
    public class ModelBuildExtensionsTests
    {
        private static EntityContainer StoreContainer(string schema = null)
        {
            var builder = new DbModelBuilder();
            if (schema == null)
            {
                builder.ConfigureDataMigrationContext();
            }
            else
            {
                builder.ConfigureDataMigrationContext(schema);
            }
            return builder.Build(new DbProviderInfo("System.Data.SqlClient", "2008")).StoreModel.Container;
        }

        private static IndexAnnotation Index(EntitySet set, string column)
        {
            var property = set.ElementType.Properties.Single(p => p.Name == column);
            return (IndexAnnotation)property.MetadataProperties
                .Single(m => m.Name.EndsWith(":" + IndexAnnotation.AnnotationName)).Value;
        }

        [Fact]
        public void The_three_migration_tables_go_into_the_datamigration_schema_or_the_one_given()
        {
            var tables = StoreContainer().EntitySets.Select(s => s.Schema + "." + s.Table).OrderBy(t => t);
            var custom = StoreContainer("mig").EntitySets.Select(s => s.Schema + "." + s.Table).OrderBy(t => t);

            Assert.Equal(new[] { "datamigration.GuidMappings", "datamigration.NumericMappings", "datamigration.SelfReferences" }, tables);
            Assert.Equal(new[] { "mig.GuidMappings", "mig.NumericMappings", "mig.SelfReferences" }, custom);
        }

        [Fact]
        public void Mappings_get_a_unique_index_on_identifier_table_and_source_but_self_references_do_not()
        {
            var sets = StoreContainer().EntitySets.ToDictionary(s => s.Table);

            foreach (var table in new[] { "GuidMappings", "NumericMappings" })
            {
                var index = Index(sets[table], "SourceId").Indexes.Single();
                Assert.Equal("IX_Identifier_TableName_SourceId", index.Name);
                Assert.True(index.IsUnique);
                Assert.Equal(index.Name, Index(sets[table], "Identifier").Indexes.Single().Name);
            }

            var selfIndex = Index(sets["SelfReferences"], "TableName").Indexes.Single();
            Assert.Equal("IX_Identifier_TableName", selfIndex.Name);
            Assert.False(selfIndex.IsUnique);
        }
    }
}
