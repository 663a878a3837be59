using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Services;

namespace UiPath.TestManagementHub.Operations.Persistence;

/// <summary>
/// The operations log: every message the services exchanged, in its serialized form, which the
/// search index can be rebuilt from.
/// </summary>
public class OperationsDbContext : DbContextBase
{
    public OperationsDbContext(IContextPropertiesProvider contextPropertiesProvider, DbContextOptions options) : base(contextPropertiesProvider, options)
    {
    }

    public DbSet<LoggedMessageEntity> LoggedMessages { get; set; }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        base.OnModelCreating(modelBuilder);
        modelBuilder.HasDefaultSchema("tmops");
    }
}

/// <summary>
/// One logged message: its type's full name and its JSON, with when and in which operation it was
/// sent.
/// </summary>
[Table("LoggedMessages")]
public class LoggedMessageEntity : BaseGuidEntity
{
    public Guid CorrelationId { get; set; }

    public Guid? EntityId { get; set; }

    public DateTime Timestamp { get; set; }

    public string SerializedMessage { get; set; }

    public string MessageType { get; set; }
}
