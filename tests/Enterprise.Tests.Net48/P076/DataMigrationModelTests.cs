using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Infrastructure.Annotations;
using System.Linq;
using UiPath.DatabaseOperations.DataMigration.DataAccess;
using UiPath.DatabaseOperations.DataMigration.EntityFramework;
using Xunit;

namespace Enterprise.Tests.Net48.P076
{
    public class DataMigrationModelTests
    {
        private static DbModelBuilder Builder(string schema)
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
            return builder;
        }

        [Fact]
        public void The_migration_tables_go_into_the_schema_with_a_unique_mapping_index_and_a_plain_self_reference_index()
        {
            var container = Builder(null).Build(new DbProviderInfo("System.Data.SqlClient", "2008")).StoreModel.Container;
            var sets = container.EntitySets.ToDictionary(s => s.Table);
            IndexAttribute Index(string table, string column) => ((IndexAnnotation)sets[table].ElementType.Properties.Single(p => p.Name == column)
                .MetadataProperties.Single(m => m.Name.EndsWith(":" + IndexAnnotation.AnnotationName)).Value).Indexes.Single();

            Assert.Equal(new[] { "GuidMappings", "NumericMappings", "SelfReferences" }, sets.Keys.OrderBy(t => t));
            Assert.All(sets.Values, s => Assert.Equal(Constants.DefaultDatabaseSchema, s.Schema));
            Assert.True(Index("GuidMappings", "SourceId").IsUnique);
            Assert.Equal("IX_Identifier_TableName_SourceId", Index("NumericMappings", "Identifier").Name);
            Assert.True(Index("NumericMappings", "TableName").IsUnique);
            Assert.Equal("IX_Identifier_TableName", Index("SelfReferences", "TableName").Name);
            Assert.False(Index("SelfReferences", "Identifier").IsUnique);
            Assert.All(Builder("mig").Build(new DbProviderInfo("System.Data.SqlClient", "2008")).StoreModel.Container.EntitySets,
                s => Assert.Equal("mig", s.Schema));
        }
    }
}
