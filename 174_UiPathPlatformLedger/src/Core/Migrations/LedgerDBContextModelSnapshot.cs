/*
 * Records the model that EF Core migrations compare against when generating the next migration:
 * each ledger entity's columns, their types, length limits, identity keys and table names.
 * Entities are named by string rather than by CLR type, so the snapshot does not depend on the
 * current model classes. The next migration is generated from the difference between this snapshot
 * and the live model built by AddLedgerModel, so anything configured there but not recorded here
 * appears in it.
 */
using System;
using UiPath.Platform.Ledger.Common;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;

namespace UiPath.Platform.Ledger.Core.Migrations
{
    [DbContext(typeof(LedgerDBContext))]
    partial class LedgerDBContextModelSnapshot : ModelSnapshot
    {
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // Identifier names are capped at 128 characters, and key columns default to SQL Server
            // identity generation.
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.0-rtm-35687")
                .HasAnnotation("Relational:MaxIdentifierLength", 128)
                .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

            modelBuilder.Entity("UiPath.Platform.Ledger.Model.UiLedger", b =>
                {
                    // LedgerId is an identity column filled by the database on insert, so a new
                    // row has its id only once it is saved.
                    b.Property<long>("LedgerId")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    // Guid? and int? make nullable columns, while DateTime, int and long without ?
                    // make non-null ones; the strings are nullable since none is marked required.
                    b.Property<Guid?>("CorrelationId");

                    b.Property<DateTime>("CreationTime");

                    b.Property<string>("CustomData");

                    // A maximum length of 256 maps to nvarchar(256) on SQL Server instead of
                    // nvarchar(max).
                    b.Property<string>("EntityId")
                        .HasMaxLength(256);

                    b.Property<string>("EntityName")
                        .HasMaxLength(256);

                    b.Property<int>("State");

                    b.Property<int?>("TenantId");

                    b.HasKey("LedgerId");

                    // ToTable sets the SQL table name, which differs from the CLR class name for
                    // every entity in this snapshot.
                    b.ToTable("Ledger");
                });

            modelBuilder.Entity("UiPath.Platform.Ledger.Model.UiLedgerDeliveries", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("ClientId")
                        .HasMaxLength(256);

                    b.Property<DateTime>("CreatedTime");

                    b.Property<DateTime>("LastUpdatedTime");

                    b.Property<DateTime>("Lease");

                    // LedgerId here is a plain long column, with no relationship to the Ledger
                    // table recorded.
                    b.Property<long>("LedgerId");

                    b.Property<int>("Retries");

                    b.Property<string>("SubscriberId")
                        .HasMaxLength(256);

                    b.Property<DateTime>("VisibleAfter");

                    b.HasKey("Id");

                    b.ToTable("LedgerDeliveries");
                });

            // The dead-letter table keeps only ids, client, subscriber, retry count and creation
            // time, without the lease or visibility columns of the queues.
            modelBuilder.Entity("UiPath.Platform.Ledger.Model.UiLedgerDlq", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("ClientId")
                        .HasMaxLength(256);

                    b.Property<DateTime>("CreatedTime");

                    b.Property<long>("LedgerId");

                    b.Property<int>("Retries");

                    b.Property<string>("SubscriberId")
                        .HasMaxLength(256);

                    b.HasKey("Id");

                    b.ToTable("LedgerDlq");
                });

            // The retries queue has the same columns as LedgerDeliveries, so a change to one
            // usually needs checking against the other.
            modelBuilder.Entity("UiPath.Platform.Ledger.Model.UiLedgerRetriesQueue", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("ClientId")
                        .HasMaxLength(256);

                    b.Property<DateTime>("CreatedTime");

                    b.Property<DateTime>("LastUpdatedTime");

                    b.Property<DateTime>("Lease");

                    b.Property<long>("LedgerId");

                    b.Property<int>("Retries");

                    b.Property<string>("SubscriberId")
                        .HasMaxLength(256);

                    b.Property<DateTime>("VisibleAfter");

                    b.HasKey("Id");

                    b.ToTable("LedgerRetriesQueue");
                });

            // Subscribers carry their own Lease, VisibleAfter and Retries columns, plus
            // LastReadTime and LastAckTime.
            modelBuilder.Entity("UiPath.Platform.Ledger.Model.UiLedgerSubscriber", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("ClientId")
                        .HasMaxLength(256);

                    b.Property<DateTime>("LastAckTime");

                    b.Property<DateTime>("LastReadTime");

                    b.Property<DateTime>("Lease");

                    b.Property<long>("LedgerId");

                    // NextLedgerId is a separate non-null long stored next to LedgerId, so a row
                    // always holds values for both.
                    b.Property<long>("NextLedgerId");

                    b.Property<int>("Retries");

                    b.Property<string>("SubscriberId")
                        .HasMaxLength(256);

                    b.Property<DateTime>("VisibleAfter");

                    b.HasKey("Id");

                    b.ToTable("LedgerSubscribers");
                });
#pragma warning restore 612, 618
        }
    }
}
