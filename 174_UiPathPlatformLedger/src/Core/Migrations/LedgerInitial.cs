/*
 * Defines the database migration that creates the ledger storage: a Ledger table of entries plus
 * four tables keyed by subscriber and ledger entry (LedgerDeliveries, LedgerRetriesQueue,
 * LedgerDlq, LedgerSubscribers), together with their indexes. Up builds every table first and then
 * the indexes over them, Down removes the indexes and then the tables, and BuildTargetModel
 * describes the entity model that should match the schema once Up has run. All three methods share
 * only the _schema field, which the constructors fix, so Up and Down always act on the same schema
 * for a given instance. The tables have no foreign keys between them; the link from the other
 * tables to Ledger rests only on matching LedgerId values.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Model;
using System;

namespace UiPath.Platform.Ledger.Core.Migrations
{
    /// <summary>
    /// These attributes tie the migration to LedgerDBContext and give it the identifier that Entity
    /// Framework sorts migrations by and writes to its history table once Up has been applied.
    /// </summary>
    [DbContext(typeof(LedgerDBContext))]
    [Migration("20190731153958_LedgerInitial")]
    public class LedgerInitial : Migration
    {
        /// <summary>
        /// Schema used when no schema is passed in; every table and index call below receives
        /// _schema, so this is where everything lands by default.
        /// </summary>
        private const string DefaultSchema = "dbo";
        /// <summary>
        /// Read by every CreateTable, CreateIndex, DropIndex and DropTable call; it is assigned
        /// only in the constructors, so Up and Down on one instance cannot drift apart.
        /// </summary>
        private string _schema;
        /// <summary>
        /// Lets calling code place the whole ledger in a schema of its choice; the value is stored
        /// as given, with no check for null or empty.
        /// </summary>
        public LedgerInitial(string schema)
        {
            _schema = schema;
        }

        /// <summary>
        /// Falls back to DefaultSchema, so a migration created without arguments targets that
        /// schema.
        /// </summary>
        public LedgerInitial()
        {
            _schema = DefaultSchema;
        }

        /// <summary>
        /// Tables are created before any index because CreateIndex needs its table to exist; moving
        /// an index call above its CreateTable would make the migration fail on SQL Server.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Each ledger entry gets a bigint LedgerId that SQL Server generates as an identity on
            // insert; EntityName and EntityId are capped at 256 characters, CustomData has no
            // length limit, and CorrelationId and TenantId may be null while State and
            // CreationTime must always be supplied.
            migrationBuilder.CreateTable(
                name: "Ledger",
                columns: table => new
                {
                    LedgerId = table.Column<long>(nullable: false)
                        .Annotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn),
                    EntityName = table.Column<string>(maxLength: 256, nullable: true),
                    EntityId = table.Column<string>(maxLength: 256, nullable: true),
                    CorrelationId = table.Column<Guid>(nullable: true),
                    CustomData = table.Column<string>(nullable: true),
                    State = table.Column<int>(nullable: false),
                    CreationTime = table.Column<DateTime>(nullable: false),
                    TenantId = table.Column<int>(nullable: true)
                },
                constraints: table =>
                {
                    // A primary key is clustered on SQL Server unless told otherwise, so Ledger
                    // rows are stored in LedgerId order.
                    table.PrimaryKey("PK_Ledger", x => x.LedgerId);
                },
                schema: _schema);

            // LedgerId here is a plain non-null bigint with no foreign key, so inserting a row for
            // a ledger entry that does not exist is not rejected, and deleting a Ledger row
            // neither cascades nor is blocked.
            migrationBuilder.CreateTable(
                name: "LedgerDeliveries",
                columns: table => new
                {
                    Id = table.Column<long>(nullable: false)
                        .Annotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn),
                    LedgerId = table.Column<long>(nullable: false),
                    SubscriberId = table.Column<string>(maxLength: 256, nullable: true),
                    ClientId = table.Column<string>(maxLength: 256, nullable: true),
                    Lease = table.Column<DateTime>(nullable: false),
                    VisibleAfter = table.Column<DateTime>(nullable: false),
                    CreatedTime = table.Column<DateTime>(nullable: false),
                    LastUpdatedTime = table.Column<DateTime>(nullable: false),
                    Retries = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LedgerDeliveries", x => x.Id);
                },
                schema: _schema);

            // Keeps the same subscriber and ledger keys and the Retries count as LedgerDeliveries
            // but has no Lease, VisibleAfter or LastUpdatedTime columns.
            migrationBuilder.CreateTable(
                name: "LedgerDlq",
                columns: table => new
                {
                    Id = table.Column<long>(nullable: false)
                        .Annotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn),
                    LedgerId = table.Column<long>(nullable: false),
                    SubscriberId = table.Column<string>(maxLength: 256, nullable: true),
                    ClientId = table.Column<string>(maxLength: 256, nullable: true),
                    CreatedTime = table.Column<DateTime>(nullable: false),
                    Retries = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LedgerDlq", x => x.Id);
                },
                schema: _schema);

            // Has exactly the same column set as LedgerDeliveries, so a row can be copied between
            // the two tables column for column.
            migrationBuilder.CreateTable(
                name: "LedgerRetriesQueue",
                columns: table => new
                {
                    Id = table.Column<long>(nullable: false)
                        .Annotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn),
                    LedgerId = table.Column<long>(nullable: false),
                    SubscriberId = table.Column<string>(maxLength: 256, nullable: true),
                    ClientId = table.Column<string>(maxLength: 256, nullable: true),
                    Lease = table.Column<DateTime>(nullable: false),
                    VisibleAfter = table.Column<DateTime>(nullable: false),
                    CreatedTime = table.Column<DateTime>(nullable: false),
                    LastUpdatedTime = table.Column<DateTime>(nullable: false),
                    Retries = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LedgerRetriesQueue", x => x.Id);
                },
                schema: _schema);

            // Both NextLedgerId and LedgerId are non-null bigints, and all four DateTime columns
            // are non-null, so every insert must carry a value; an unset DateTime property is sent
            // as DateTime.MinValue, which the datetime2 type EF Core maps DateTime to accepts.
            migrationBuilder.CreateTable(
                name: "LedgerSubscribers",
                columns: table => new
                {
                    Id = table.Column<long>(nullable: false)
                        .Annotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn),
                    NextLedgerId = table.Column<long>(nullable: false),
                    LedgerId = table.Column<long>(nullable: false),
                    SubscriberId = table.Column<string>(maxLength: 256, nullable: true),
                    ClientId = table.Column<string>(maxLength: 256, nullable: true),
                    Lease = table.Column<DateTime>(nullable: false),
                    LastReadTime = table.Column<DateTime>(nullable: false),
                    LastAckTime = table.Column<DateTime>(nullable: false),
                    VisibleAfter = table.Column<DateTime>(nullable: false),
                    Retries = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LedgerSubscribers", x => x.Id);
                },
                schema: _schema);

            // The three Ledger indexes are created with unique set to false, so they allow any
            // number of rows with the same EntityName or EntityId, including many nulls, and serve
            // lookups only.
            migrationBuilder.CreateIndex(
                name: "IX_Unique_NonClusteredIndex_LedgerId_EntityName",
                table: "Ledger",
                columns: new[] { "LedgerId", "EntityName" },
                unique: false,
                schema: _schema);

            migrationBuilder.CreateIndex(
                name: "IX_Unique_NonClusteredIndex_EntityName",
                table: "Ledger",
                columns: new[] { "EntityName" },
                unique: false,
                schema: _schema);

            migrationBuilder.CreateIndex(
                name: "IX_Unique_NonClusteredIndex_EntityId",
                table: "Ledger",
                columns: new[] { "EntityId" },
                unique: false,
                schema: _schema);

            // Unique on SubscriberId alone, so LedgerSubscribers holds at most one row per
            // subscriber whatever its ClientId; a second insert with SubscriberId "a" fails with a
            // duplicate key error, and because SQL Server treats nulls as equal in a unique index,
            // only one row may have a null SubscriberId.
            migrationBuilder.CreateIndex(
                name: "IX_Unique_NonClusteredIndex_SubscriberId",
                table: "LedgerSubscribers",
                columns: new[] { "SubscriberId" },
                unique: true,
                schema: _schema);

            // Non-unique, so any number of rows may share a SubscriberId and ClientId pair as far
            // as this index is concerned.
            migrationBuilder.CreateIndex(
                name: "IX_NonClusteredIndex_SubscriberId_ClientId",
                table: "LedgerSubscribers",
                columns: new[] { "SubscriberId", "ClientId" },
                unique: false,
                schema: _schema);

            // Unique on the triple, so two rows may share SubscriberId and ClientId only if their
            // Lease values differ.
            migrationBuilder.CreateIndex(
                name: "IX_NonClusteredIndex_SubscriberId_ClientId_Lease",
                table: "LedgerSubscribers",
                columns: new[] { "SubscriberId", "ClientId", "Lease" },
                unique: true,
                schema: _schema);

            // One delivery row per subscriber per ledger entry: inserting SubscriberId "a" with
            // LedgerId 42 twice fails on the second insert, while "a" with 43 or "b" with 42 is
            // accepted.
            migrationBuilder.CreateIndex(
                name: "IX_Unique_NonClusteredIndex_SubscriberId_LedgerId_Deliveries",
                table: "LedgerDeliveries",
                columns: new[] { "SubscriberId", "LedgerId" },
                unique: true,
                schema: _schema);

            // Applies the same one-row-per-subscriber-per-entry rule to the retries queue.
            migrationBuilder.CreateIndex(
                name: "IX_Unique_NonClusteredIndex_SubscriberId_LedgerId_LedgerRetriesQueue",
                table: "LedgerRetriesQueue",
                columns: new[] { "SubscriberId", "LedgerId" },
                unique: true,
                schema: _schema);

            // Applies the same rule to the dead-letter table, so an entry can sit there only once
            // for a given subscriber.
            migrationBuilder.CreateIndex(
                name: "IX_Unique_NonClusteredIndex_SubscriberId_LedgerId_LedgerDlq",
                table: "LedgerDlq",
                columns: new[] { "SubscriberId", "LedgerId" },
                unique: true,
                schema: _schema);
        }

        /// <summary>
        /// Indexes are dropped before their tables because DropIndex on a table that is already
        /// gone would fail; since no foreign keys link the tables, their drop order among
        /// themselves does not matter.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_Unique_NonClusteredIndex_LedgerId_EntityName",
                table: "Ledger",
                schema: _schema);

            migrationBuilder.DropIndex(
                name: "IX_Unique_NonClusteredIndex_EntityName",
                table: "Ledger",
                schema: _schema);

            migrationBuilder.DropIndex(
                name: "IX_Unique_NonClusteredIndex_EntityId",
                table: "Ledger",
                schema: _schema);

            migrationBuilder.DropIndex(
                name: "IX_Unique_NonClusteredIndex_SubscriberId",
                table: "LedgerSubscribers",
                schema: _schema);

            migrationBuilder.DropIndex(
                name: "IX_NonClusteredIndex_SubscriberId_ClientId",
                table: "LedgerSubscribers",
                schema: _schema);

            migrationBuilder.DropIndex(
                name: "IX_NonClusteredIndex_SubscriberId_ClientId_Lease",
                table: "LedgerSubscribers",
                schema: _schema);

            migrationBuilder.DropIndex(
                name: "IX_Unique_NonClusteredIndex_SubscriberId_LedgerId_Deliveries",
                table: "LedgerDeliveries",
                schema: _schema);

            migrationBuilder.DropIndex(
                name: "IX_Unique_NonClusteredIndex_SubscriberId_LedgerId_LedgerRetriesQueue",
                table: "LedgerRetriesQueue",
                schema: _schema);

            migrationBuilder.DropIndex(
                name: "IX_Unique_NonClusteredIndex_SubscriberId_LedgerId_LedgerDlq",
                table: "LedgerDlq",
                schema: _schema);

            // Dropping the tables discards all ledger data in the schema; Down cannot be undone by
            // running Up again, which only recreates empty tables.
            migrationBuilder.DropTable(
                name: "Ledger",
                schema: _schema);

            migrationBuilder.DropTable(
                name: "LedgerDeliveries",
                schema: _schema);

            migrationBuilder.DropTable(
                name: "LedgerDlq",
                schema: _schema);

            migrationBuilder.DropTable(
                name: "LedgerRetriesQueue",
                schema: _schema);

            migrationBuilder.DropTable(
                name: "LedgerSubscribers",
                schema: _schema);
        }
        /// <summary>
        /// Describes the model as it stands after this migration, and Entity Framework compares
        /// against it when working out later changes; entities are named by string here, so it does
        /// not depend on the model classes still having these names.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // Sets the SQL Server limit of 128 characters for identifier names and makes identity
            // columns the default way keys are generated for the model.
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.0-rtm-35687")
                .HasAnnotation("Relational:MaxIdentifierLength", 128)
                .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

            // Matches the Ledger table built in Up: LedgerId is the generated key, the two entity
            // columns carry the 256-character limit, and the nullable CorrelationId and TenantId
            // are declared as nullable types.
            modelBuilder.Entity("UiPath.Platform.Ledger.Model.UiLedger", b =>
                {
                    b.Property<long>("LedgerId")
                        .ValueGeneratedOnAdd()
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<Guid?>("CorrelationId");

                    b.Property<DateTime>("CreationTime");

                    b.Property<string>("CustomData");

                    b.Property<string>("EntityId")
                        .HasMaxLength(256);

                    b.Property<string>("EntityName")
                        .HasMaxLength(256);

                    b.Property<int>("State");

                    b.Property<int?>("TenantId");

                    b.HasKey("LedgerId");

                    b.ToTable("Ledger");
                });

            // Same columns and key as the LedgerDeliveries table in Up, with Id generated by the
            // database on add.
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

                    b.Property<long>("LedgerId");

                    b.Property<int>("Retries");

                    b.Property<string>("SubscriberId")
                        .HasMaxLength(256);

                    b.Property<DateTime>("VisibleAfter");

                    b.HasKey("Id");

                    b.ToTable("LedgerDeliveries");
                });

            // Mirrors LedgerDlq, the only one of the subscriber tables without lease and
            // visibility times.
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

            // Mirrors LedgerRetriesQueue, whose properties are the same as those of the delivery
            // entity.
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

            // Mirrors LedgerSubscribers, the only entity carrying NextLedgerId together with the
            // last read and acknowledge times.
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

                    b.Property<long>("NextLedgerId");

                    b.Property<int>("Retries");

                    b.Property<string>("SubscriberId")
                        .HasMaxLength(256);

                    b.Property<DateTime>("VisibleAfter");

                    b.HasKey("Id");

                    b.ToTable("LedgerSubscribers");
                });
        }
    }
}
