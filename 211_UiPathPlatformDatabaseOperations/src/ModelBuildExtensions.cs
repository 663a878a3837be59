/*
 * Registers Entity Framework 6 table mappings for three data-migration entity types in one schema,
 * "datamigration" unless the caller passes another, and declares a context interface exposing
 * matching sets. A context exposing these sets needs this extension applied to its model builder
 * so the tables and indexes exist.
 */
using System.Data.Entity;
using UiPath.DatabaseOperations.DataMigration.DataAccess;

namespace UiPath.Platform.DatabaseOperations.DataMigration.EntityFramework
{
    public static class ModelBuildExtensions
    {
        public static void ConfigureDataMigrationContext(this DbModelBuilder modelBuilder, string schema = "datamigration")
        {
            // The unique index lets each Identifier, TableName and SourceId combination map only
            // once, so duplicate inserts fail in the database.
            modelBuilder.Entity<UiGuidMapping>()
                .ToTable("GuidMappings", schema)
                .HasIndex(x => new { x.Identifier, x.TableName, x.SourceId })
                .HasName("IX_Identifier_TableName_SourceId")
                .IsUnique();

            modelBuilder.Entity<UiNumericMapping>()
                .ToTable("NumericMappings", schema)
                .HasIndex(x => new { x.Identifier, x.TableName, x.SourceId })
                .HasName("IX_Identifier_TableName_SourceId")
                .IsUnique();

            // This index is not unique, so several self-reference rows may share an Identifier and
            // TableName.
            modelBuilder.Entity<UiSelfReference>()
                .ToTable("SelfReferences", schema)
                .HasIndex(x => new { x.Identifier, x.TableName })
                .HasName("IX_Identifier_TableName");
        }
    }

    public interface IDataMigrationContext
    {
        // We need Data Migration tables in our context to be able to complete the migration successfully
        DbSet<UiGuidMapping> GuidMappings { get; }
        DbSet<UiNumericMapping> NumericMappings { get; }
        DbSet<UiSelfReference> SelfReferences { get; }
    }
}
