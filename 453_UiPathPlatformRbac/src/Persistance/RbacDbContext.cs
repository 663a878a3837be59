/*
 * EF Core context over the rbac schema that exposes roles and resource-user-role assignments.
 */
using Microsoft.EntityFrameworkCore;
using UiPath.Platform.Rbac.Domain;

namespace UiPath.Platform.Rbac.Persistance;

public class RbacDbContext : DbContext
{
    protected const string FASTGUID = "(rbac.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))";
    
    public RbacDbContext(DbContextOptions options) : base(options)
    {
    }

    public DbSet<RoleEntity> RbacRolesEntity { get; set; } 
    public DbSet<ResourceUserRoleEntity> ResourceUserRolesEntity { get; set; } 

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        base.OnModelCreating(modelBuilder);
        
        modelBuilder.HasDefaultSchema("rbac");

        // Declaring a SQL default makes EF treat Id as generated on add. An insert with an unset
        // Id then leaves the value to the database instead of sending a client-side Guid.
        modelBuilder.Entity<RoleEntity>().Property(p => p.Id).HasDefaultValueSql(FASTGUID);
        modelBuilder.Entity<ResourceUserRoleEntity>().Property(p => p.Id).HasDefaultValueSql(FASTGUID);
    }
}
