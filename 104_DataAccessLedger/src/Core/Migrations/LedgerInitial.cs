/*
 * Defines the initial SQL Server schema for a ledger: a Ledger table of entries, plus four
 * per-subscriber tables that record deliveries, a retries queue, a dead-letter table and
 * subscriber state, each keyed by an identity column. Up creates the five tables and then their
 * indexes, all in the schema chosen at construction. Down reverses it by dropping the indexes and
 * then the tables in that same schema. No foreign keys are declared, so LedgerId values in the
 * other tables are not checked against Ledger by the database.
 */
namespace DataAccess.Ledger.Core.Migrations
{
    using System;
    using DataAccess.Ledger.Common;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;
    using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
    using Microsoft.EntityFrameworkCore.Migrations.Operations;
    using Microsoft.EntityFrameworkCore.Migrations.Operations.Builders;
    using Microsoft.EntityFrameworkCore.Metadata;
    using Microsoft.EntityFrameworkCore.Metadata.Conventions;

    [DbContext(typeof(LedgerDBContext))]
    [Migration("20190731153958_LedgerInitial")]
    public partial class LedgerInitial : Migration
    {
        /// <summary>
        /// Schema used when the migration is built without arguments.
        /// </summary>
        private const string DefaultSchema = "dbo";
        /// <summary>
        /// Read by every CreateTable, CreateIndex, DropIndex and DropTable call, so Up and Down
        /// always target the same schema for one instance.
        /// </summary>
        private string _schema;
                

        /// <summary>
        /// Lets a caller place all tables and indexes under another schema; the value is stored as
        /// given, with no check for null or empty.
        /// </summary>
        public LedgerInitial(string schema) => _schema = schema;

        /// <summary>
        /// With no argument, all objects go into dbo.
        /// </summary>
        public LedgerInitial() => _schema = DefaultSchema;
        
        /// <summary>
        /// Tables are created before indexes because each CreateIndex refers to a table by name and
        /// needs it to exist.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Ledger entries get a bigint identity key; the 256-length strings become
            // nvarchar(256), while CustomData has no length and becomes nvarchar(max).
            // CorrelationId and TenantId are nullable, and State and CreationTime are required.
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
                schema: _schema,
                constraints: table =>
                {
                    // The primary key on the identity column gives each entry a unique,
                    // server-assigned LedgerId.
                    table.PrimaryKey("PK_Ledger", x => x.LedgerId);
                });

            // Deliveries and the retries queue below share the same column set: the LedgerId being
            // delivered, SubscriberId and ClientId, timestamps, a VisibleAfter time, a Lease time
            // and a Retries count.
            migrationBuilder.CreateTable(
                name: "LedgerDeliveries",
                columns: table => new
                {
                    Id = table.Column<long>(nullable: false)
                        .Annotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn),
                    LedgerId = table.Column<long>(nullable: false),
                    SubscriberId = table.Column<string>(maxLength: 256, nullable: true),
                    ClientId = table.Column<string>(maxLength: 256, nullable: true),
                    CreatedTime = table.Column<DateTime>(nullable: false),
                    LastUpdatedTime = table.Column<DateTime>(nullable: false),
                    VisibleAfter = table.Column<DateTime>(nullable: false),
                    Lease = table.Column<DateTime>(nullable: false),
                    Retries = table.Column<int>(nullable: false)
                },
                schema: _schema,
                constraints: table =>
                {
                    table.PrimaryKey("PK_LedgerDeliveries", x => x.Id);
                });

            // The dead-letter table keeps only the identifiers, CreatedTime and Retries, without
            // the LastUpdatedTime, VisibleAfter or Lease columns of the other two queue tables.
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
                schema: _schema,
                constraints: table =>
                {
                    table.PrimaryKey("PK_LedgerDlq", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "LedgerRetriesQueue",
                columns: table => new
                {
                    Id = table.Column<long>(nullable: false)
                        .Annotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn),
                    LedgerId = table.Column<long>(nullable: false),
                    SubscriberId = table.Column<string>(maxLength: 256, nullable: true),
                    ClientId = table.Column<string>(maxLength: 256, nullable: true),
                    CreatedTime = table.Column<DateTime>(nullable: false),
                    LastUpdatedTime = table.Column<DateTime>(nullable: false),
                    VisibleAfter = table.Column<DateTime>(nullable: false),
                    Lease = table.Column<DateTime>(nullable: false),
                    Retries = table.Column<int>(nullable: false)
                },
                schema: _schema,
                constraints: table =>
                {
                    table.PrimaryKey("PK_LedgerRetriesQueue", x => x.Id);
                });

            // Subscriber rows hold both LedgerId and NextLedgerId, read and acknowledge
            // timestamps, and the same VisibleAfter, Lease and Retries columns as the queue
            // tables.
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
                    LastReadTime = table.Column<DateTime>(nullable: false),
                    LastAckTime = table.Column<DateTime>(nullable: false),
                    VisibleAfter = table.Column<DateTime>(nullable: false),
                    Lease = table.Column<DateTime>(nullable: false),
                    Retries = table.Column<int>(nullable: false)
                },
                schema: _schema,
                constraints: table =>
                {
                    table.PrimaryKey("PK_LedgerSubscribers", x => x.Id);
                });

            // This index leads with LedgerId, which is already the primary key, so each index key
            // matches at most one row even though the index is not declared unique.
            migrationBuilder.CreateIndex(
                name: "IX_Unique_NonClusteredIndex_LedgerId_EntityName",
                table: "Ledger",
                columns: new[] { "LedgerId", "EntityName" },
                schema: _schema);

            // Not declared unique, so several ledger rows may share an EntityName; the next index
            // on EntityId is also non-unique.
            migrationBuilder.CreateIndex(
                name: "IX_Unique_NonClusteredIndex_EntityName",
                table: "Ledger",
                column: "EntityName",
                schema: _schema);

            migrationBuilder.CreateIndex(
                name: "IX_Unique_NonClusteredIndex_EntityId",
                table: "Ledger",
                column: "EntityId",
                schema: _schema);

            // Unique, so LedgerSubscribers holds at most one row per SubscriberId. Because SQL
            // Server treats NULLs as equal in a unique index with no filter, only one row may have
            // a null SubscriberId.
            migrationBuilder.CreateIndex(
                name: "IX_Unique_NonClusteredIndex_SubscriberId",
                table: "LedgerSubscribers",
                column: "SubscriberId",
                schema: _schema,
                unique: true);

            // Non-unique index for lookups that filter on SubscriberId together with ClientId.
            migrationBuilder.CreateIndex(
                name: "IX_NonClusteredIndex_SubscriberId_ClientId",
                table: "LedgerSubscribers",
                columns: new[] { "SubscriberId", "ClientId" },
                schema: _schema);

            // Unique on the three columns together, so two rows may share SubscriberId and
            // ClientId only if their Lease values differ.
            migrationBuilder.CreateIndex(
                name: "IX_NonClusteredIndex_SubscriberId_ClientId_Lease",
                table: "LedgerSubscribers",
                columns: new[] { "SubscriberId", "ClientId", "Lease" },
                schema: _schema,
                unique: true);

            // Each subscriber can have only one delivery row per ledger entry: inserting
            // SubscriberId "s1" with LedgerId 5 twice fails on the second insert.
            migrationBuilder.CreateIndex(
                name: "IX_Unique_NonClusteredIndex_SubscriberId_LedgerId_Deliveries",
                table: "LedgerDeliveries",
                columns: new[] { "SubscriberId", "LedgerId" },
                schema: _schema,
                unique: true);

            // The same one-row-per-subscriber-and-entry rule applies to the retries queue, and the
            // next index applies it to the dead-letter table.
            migrationBuilder.CreateIndex(
                name: "IX_Unique_NonClusteredIndex_SubscriberId_LedgerId_LedgerRetriesQueue",
                table: "LedgerRetriesQueue",
                columns: new[] { "SubscriberId", "LedgerId" },
                schema: _schema,
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Unique_NonClusteredIndex_SubscriberId_LedgerId_LedgerDlq",
                table: "LedgerDlq",
                columns: new[] { "SubscriberId", "LedgerId" },
                schema: _schema,
                unique: true);

        }

        /// <summary>
        /// Undoes Up in reverse order: indexes first, then tables, using the same _schema value, so
        /// it must run on an instance built with the schema that Up used.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Each DropIndex names the table as well as the index, because SQL Server index names
            // are scoped to their table.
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

            // With no foreign keys between these tables, they can be dropped in any order without
            // one drop blocking another.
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
    }
}
