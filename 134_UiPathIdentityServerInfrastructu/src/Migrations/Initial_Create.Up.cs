/*
 * Creates a join table linking users to partitions, with foreign keys into the identity schema's
 * user and partition tables.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace UiPath.IdentityServer.Infrastructure.Migrations
{
    public partial class Initial_Create : Migration
    {
        /// <summary>
        /// Both referenced tables must already exist when this runs.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "UserPartitions",
                columns: table => new
                {
                    UserId = table.Column<string>(nullable: false),
                    PartitionId = table.Column<int>(nullable: false)
                },
                constraints: table => {
                    // The composite key lets a user belong to many partitions but rejects a
                    // repeated user and partition pair.
                    table.PrimaryKey("PK_UserPartitions", x => new { x.UserId, x.PartitionId });
                    // Deleting a partition deletes its membership rows with it.
                    table.ForeignKey(
                        name: "FK_UserPartitions_Partitions_PartitionId",
                        column: x => x.PartitionId,
                        principalTable: "Partitions",
                        principalColumn: "Id",
                        principalSchema: "identity",
                        onDelete: ReferentialAction.Cascade);
                    // With NoAction, the database refuses to delete a user who still has rows here
                    // until those rows are removed.
                    table.ForeignKey(
                        name: "FK_UserPartitions_AspNetUsers_UserId",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id",
                        principalSchema: "identity",
                        onDelete: ReferentialAction.NoAction);
                });
        }
    }
}
