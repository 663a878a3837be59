/*
 * Builds the Entity Framework Core model for the identity store. It extends the ASP.NET Core
 * Identity schema with tenants, partitions, external providers, settings, message templates, login
 * attempts, password history, groups and directory connections, and it also holds Data Protection
 * keys. OnModelCreating sets the default schema, then lets the Identity base map its tables, then
 * adds keys, unique indexes and delete rules. Because these steps run after the base mapping, they
 * can replace what the base set up.
 */
using Infrastructure.Data.Entities;
using Microsoft.AspNetCore.DataProtection.EntityFrameworkCore;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using System;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Infrastructure.Data
{
    /// <summary>
    /// The Guid type argument is the key type for users and roles and for the Identity tables that
    /// refer to them.
    /// </summary>
    public class ApplicationDbContext : IdentityDbContext<ApplicationUser, ApplicationRole, Guid>, IDataProtectionKeyContext
    {
        public DbSet<Tenant> Tenants { get; set; }
        public DbSet<ExternalIdentityProvider> ExternalIdentityProviders { get; set; }
        public DbSet<Setting> Settings { get; set; }
        public DbSet<Partition> Partitions { get; set; }
        public DbSet<UserPartition> UserPartitions { get; set; }
        public DbSet<UserLoginAttempt> UserLoginAttempts { get; set; }
        public DbSet<MessageTemplate> MessageTemplates { get; set; }
        public DbSet<UserPreviousPassword> UserPreviousPasswords { get; set; }
        public DbSet<UserGroup> UserGroups { get; set; }
        /// <summary>
        /// This set fulfils IDataProtectionKeyContext, which the Data Protection Entity Framework
        /// store uses to save and load its keys.
        /// </summary>
        public DbSet<DataProtectionKey> DataProtectionKeys { get; set; }
        public DbSet<DirectoryConnection> DirectoryConnections { get; set; }
        public DbSet<Group> Groups { get; set; }

        public ApplicationDbContext(DbContextOptions<ApplicationDbContext> options)
            : base(options)
        {
        }

        protected override void OnModelCreating(ModelBuilder builder)
        {
            // This schema applies to every table that does not name its own schema, including the
            // Identity tables that the base maps.
            builder.HasDefaultSchema("identity");
            // The base mapping has to run before the configuration below, which changes some of
            // what it sets up, such as the user login key.
            base.OnModelCreating(builder);

            builder.Entity<ApplicationUser>(entity =>
            {
                //Index
                entity.HasIndex(e => e.NormalizedEmail).HasName("IX_AspNetUsers_NormalizedEmail");

                // Only the normalized user name is unique; the email index is not, so two users
                // may share one email.
                entity.HasIndex(e => e.NormalizedUserName)
                    .HasName("IX_AspNetUsers_NormalizedUserName")
                    .IsUnique();
            });

            builder.Entity<IdentityUserLogin<Guid>>(option =>
            {
                // HasKey with the base's columns returns the existing (LoginProvider, ProviderKey)
                // key so it can be removed. The new key adds UserId, so one external login may be
                // linked to more than one user.
                var key = option.HasKey(col => new { col.LoginProvider, col.ProviderKey }).Metadata;
                option.Metadata.RemoveKey(key.Properties);
                option.HasKey(col => new { col.LoginProvider, col.ProviderKey, col.UserId });
            });

            builder.Entity<Tenant>(option =>
            {
                // Tenant names must differ after normalization.
                option.HasIndex(col => col.NormalizedName)
                .IsUnique();
            });

            builder.Entity<Partition>(option =>
            {
                option.HasIndex(col => col.GlobalId)
                .IsUnique();
            });

            builder.Entity<UserPreviousPassword>(option =>
            {
                option.Property(col => col.Id)
               .ValueGeneratedOnAdd();
                // WithMany has no navigation here, so a user has no collection of previous
                // passwords.
                option.HasOne(col => col.User)
               .WithMany();
                option.HasKey(col => col.Id);
            });

            builder.Entity<UserPartition>(option =>
            {
                // A user joins each partition at most once, and deleting the user cascades to all
                // of their partition links.
                option.HasKey(col => new { col.UserId, col.PartitionId });
                option.HasOne(col => col.User)
                .WithMany()
                .HasForeignKey(col => col.UserId)
                .OnDelete(DeleteBehavior.Cascade);
            });

            builder.Entity<ExternalIdentityProvider>(option =>
            {
                option.Property(col => col.Id).ValueGeneratedOnAdd();
                option.HasKey(col => col.Id);
                // This is a filtered unique index that covers only rows with IsExclusive = 1. A
                // partition can therefore have at most one exclusive provider and any number of
                // non-exclusive ones.
                option.HasIndex(col => new { col.PartitionId, col.IsExclusive }).IsUnique().HasFilter("[IsExclusive] = 1");
                // HasFilter(null) drops the not-null filter that EF Core adds by default to unique
                // indexes on nullable SQL Server columns, so rows with null values are also held
                // unique.
                option.HasIndex(col => new { col.PartitionId, col.AuthenticationScheme, col.IsActive }).IsUnique().HasFilter(null);
                option.HasOne(col => col.Partition)
                .WithMany();
            });

            builder.Entity<UserLoginAttempt>(option =>
            {
                option.Property(col => col.Id).ValueGeneratedOnAdd();
                option.HasKey(col => col.Id);

                // Deleting a partition sets PartitionId to null and keeps the attempt. The user
                // link is NoAction, so the database will not remove attempts for a deleted user.
                option.HasOne(col => col.Partition).WithMany().HasForeignKey(col => col.PartitionId).OnDelete(DeleteBehavior.SetNull);
                option.HasOne(col => col.User).WithMany().HasForeignKey(col => col.UserId).OnDelete(DeleteBehavior.NoAction);
                // Writes pass through unchanged; values read back are marked UTC. For example, a
                // stored 10:00 reads as 10:00 with Kind Utc instead of Unspecified.
                option.Property(col => col.CreationTime).HasConversion(v => v, v => DateTime.SpecifyKind(v, DateTimeKind.Utc));
                option.HasIndex(col => col.UserNameOrEmailAddress).HasName("IX_UserLoginAttempts_UserNameOrEmailAddress");
            });

            builder.Entity<Setting>(option =>
            {
                option.HasKey(col => col.Id);
                option.Property(col => col.Id).ValueGeneratedOnAdd();
                option.Property(col => col.Key).IsRequired();
                option.Property(col => col.Value).IsRequired();
                option.HasOne(col => col.Partition).WithMany().HasForeignKey(col => col.PartitionId);
            });

            builder.Entity<MessageTemplate>(option =>
            {
                option.HasKey(col => col.Id);
                option.Property(col => col.Id)
                .ValueGeneratedOnAdd();

                option.Property(col => col.Name)
                .IsRequired()
                .HasMaxLength(256);

                // A name may appear once per partition. With the default filter removed, the rule
                // also covers rows whose PartitionId is null, if that column allows null.
                option.HasIndex(col => new { col.Name, col.PartitionId })
                .IsUnique()
                .HasFilter(null);

                option.HasOne(col => col.Partition)
               .WithMany()
               .HasForeignKey(col => col.PartitionId);
            });

            builder.Entity<UserGroup>(option =>
            {
                // The user link is NoAction. A deleted user's memberships are still removed,
                // through the cascade from User to UserPartition and then the cascade below.
                option.HasKey(col => new { col.PartitionId, col.UserId, col.GroupId });
                option.HasOne(col => col.User)
                .WithMany(col => col.Groups)
                .HasForeignKey(col => col.UserId)
                .OnDelete(DeleteBehavior.NoAction);
                // The foreign key (PartitionId, GroupId) matches Group's composite key, so a
                // membership can only point to a group in its own partition.
                option.HasOne(col => col.Group)
                .WithMany(col => col.UserMembers)
                .HasForeignKey(col => new { col.PartitionId, col.GroupId })
                .OnDelete(DeleteBehavior.Cascade);
                // This relationship has no navigation. It ties each membership to the user's
                // partition link, so removing a user from a partition also deletes their group
                // memberships there.
                option.HasOne<UserPartition>().WithMany().HasForeignKey(col => new { col.UserId, col.PartitionId }).OnDelete(DeleteBehavior.Cascade);
            });

            builder.Entity<Group>(option =>
            {
                // Group Ids only need to be unique within a partition.
                option.HasKey(col => new { col.PartitionId, col.Id });
                // Groups marked IsDeleted are left out of every query unless IgnoreQueryFilters is
                // used. Their rows and memberships stay in the tables.
                option.HasQueryFilter(col => !col.IsDeleted);
            });

            builder.Entity<DirectoryConnection>(option =>
            {
                option.HasKey(col => col.Id);
            });
        }
    }
}
