using Microsoft.EntityFrameworkCore;
using UiPath.ResourceCatalogService.DataAccess.EntityFramework.Helpers;
using UiPath.ResourceCatalogService.DataAccess.EntityFramework.Models;

namespace UiPath.ResourceCatalogService.DataAccess.EntityFramework;

/// <summary>
/// The catalog's tables, in the resx schema. Built from a connection string it uses SQL Server;
/// built from options it uses what they name.
/// </summary>
public class EntitiesDbContext : DbContext
{
    public const string Schema = "resx";

    private readonly string _connectionString;

    public EntitiesDbContext(string connectionString)
    {
        _connectionString = connectionString;
    }

    public EntitiesDbContext(DbContextOptions<EntitiesDbContext> options) : base(options)
    {
    }

    public DbSet<Tenant> Tenants => Set<Tenant>();

    public DbSet<Folder> Folders => Set<Folder>();

    public DbSet<Entity> Entities => Set<Entity>();

    public DbSet<EntityFolder> EntityFolders => Set<EntityFolder>();

    public DbSet<EntityDependency> EntityDependencies => Set<EntityDependency>();

    public DbSet<Tag> Tags => Set<Tag>();

    public DbSet<TagLabel> TagLabels => Set<TagLabel>();

    public DbSet<TagValue> TagValues => Set<TagValue>();

    public DbSet<EntityTag> EntityTags => Set<EntityTag>();

    public DbSet<Setting> Settings => Set<Setting>();

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        if (!optionsBuilder.IsConfigured)
        {
            optionsBuilder.UseSqlServer(_connectionString, builder => builder.ConfigureCompatibilityLevel(_connectionString));
        }
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.HasDefaultSchema(Schema);

        modelBuilder.Entity<Tenant>().HasKey(x => x.Key);

        modelBuilder.Entity<EntityFolder>(builder =>
        {
            // Links go before the folder or entity they point to (no cascade).
            builder.HasOne(x => x.Folder).WithMany().HasForeignKey(x => x.FolderId).OnDelete(DeleteBehavior.NoAction);
            builder.HasOne(x => x.Entity).WithMany().HasForeignKey(x => x.EntityId).OnDelete(DeleteBehavior.NoAction);
            builder.HasIndex(x => new { x.EntityId, x.FolderId }).IsUnique();
        });

        modelBuilder.Entity<EntityDependency>(builder =>
        {
            builder.HasKey(x => new { x.EntityId, x.DependsOnId });
            builder.HasOne<Entity>().WithMany().HasForeignKey(x => x.EntityId).OnDelete(DeleteBehavior.NoAction);
            builder.HasOne<Entity>().WithMany().HasForeignKey(x => x.DependsOnId).OnDelete(DeleteBehavior.NoAction);
        });

        modelBuilder.Entity<TagValue>().HasOne(x => x.TagLabel).WithMany().HasForeignKey(x => x.TagLabelId);

        modelBuilder.Entity<EntityTag>(builder =>
        {
            builder.HasKey(x => new { x.EntityId, x.TagId });
            builder.HasOne<Entity>().WithMany().HasForeignKey(x => x.EntityId);
            builder.HasOne<Tag>().WithMany().HasForeignKey(x => x.TagId);
        });

        modelBuilder.Entity<Setting>().HasKey(x => x.Name);
    }
}
