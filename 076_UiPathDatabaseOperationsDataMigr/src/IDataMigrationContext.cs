/*
 * Gives code one contract for reaching the GUID, numeric and self-reference mapping tables as
 * Entity Framework sets.
 */
using System.Data.Entity;
using UiPath.DatabaseOperations.DataMigration.DataAccess;

namespace UiPath.DatabaseOperations.DataMigration.EntityFramework;

public interface IDataMigrationContext
{
	public DbSet<UiGuidMapping> GuidMappings { get; }

	public DbSet<UiNumericMapping> NumericMappings { get; }

	public DbSet<UiSelfReference> SelfReferences { get; }
}
