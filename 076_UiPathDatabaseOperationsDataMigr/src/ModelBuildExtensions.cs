/*
 * Maps the three mapping entities to tables in one schema, "datamigration" unless another is
 * passed, and declares their indexes on the model builder.
 */
using System.Data.Entity;
using UiPath.DatabaseOperations.DataMigration.DataAccess;

namespace UiPath.DatabaseOperations.DataMigration.EntityFramework;

public static class ModelBuildExtensions
{
	public static void ConfigureDataMigrationContext(this DbModelBuilder modelBuilder, string schema = "datamigration")
	{
		// The unique index lets each identifier, table and source id combination appear only once.
		modelBuilder.Entity<UiGuidMapping>().ToTable("GuidMappings", schema)
			.HasIndex(x => new { x.Identifier, x.TableName, x.SourceId }).IsUnique().HasName("IX_Identifier_TableName_SourceId");
		modelBuilder.Entity<UiNumericMapping>().ToTable("NumericMappings", schema)
			.HasIndex(x => new { x.Identifier, x.TableName, x.SourceId }).IsUnique().HasName("IX_Identifier_TableName_SourceId");
		// This index is not unique, so several rows may share an identifier and table name.
		modelBuilder.Entity<UiSelfReference>().ToTable("SelfReferences", schema)
			.HasIndex(x => new { x.Identifier, x.TableName }).HasName("IX_Identifier_TableName");
	}
}
