/*
 * Makes CreatedBy and UpdatedBy nullable in every tmcore table in _tableList and replaces the GUID
 * literal in those columns with NULL. Down reverses this for the same tables. Within each table
 * the order matters: Up relaxes the columns before writing NULLs, and Down replaces the NULLs
 * before restoring NOT NULL. Otherwise the update or the alter would fail.
 */
using FluentMigrator;
using System;
using System.Collections.Generic;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags(MigrationTags.Development, MigrationTags.Staging, MigrationTags.Production)]
    [Migration(202010071700)]
    public class Migration_202010071700_NullableUserInfo : Migration
    {
        /// <summary>
        /// Each table named here needs both CreatedBy and UpdatedBy columns in tmcore, or the
        /// alters below fail.
        /// </summary>
        private readonly List<string> _tableList = new List<string>
        {
            "Connectors",
            "CustomFieldDefinitions",
            "CustomFieldValues",
            "Defects",
            "ObjectLabels",
            "Projects",
            "Requirements",
            "Settings",
            "TestCases",
            "TestExecutions",
            "TestSets"
        };

        public override void Up()
        {
            foreach (var table in _tableList)
            {
                Alter.Table(table).InSchema("tmcore").AlterColumn("CreatedBy").AsGuid().Nullable();
                Alter.Table(table).InSchema("tmcore").AlterColumn("UpdatedBy").AsGuid().Nullable();

                // After this update, rows that held the GUID literal store a missing user as NULL
                // instead.
                Execute.Sql($"update tmcore.{table} set CreatedBy = NULL where CreatedBy = '00000000-0000-0000-0000-000000000000';");
                Execute.Sql($"update tmcore.{table} set UpdatedBy = NULL where UpdatedBy = '00000000-0000-0000-0000-000000000000';");
            }
        }

        public override void Down()
        {
            foreach (var table in _tableList)
            {
                // This update also catches NULLs written after Up ran, because NOT NULL can't be
                // applied while any NULL remains.
                Execute.Sql($"update tmcore.{table} set CreatedBy = '00000000-0000-0000-0000-000000000000' where CreatedBy IS NULL;");
                Execute.Sql($"update tmcore.{table} set UpdatedBy = '00000000-0000-0000-0000-000000000000' where UpdatedBy IS NULL;");

                Alter.Table(table).InSchema("tmcore").AlterColumn("CreatedBy").AsGuid().NotNullable();
                Alter.Table(table).InSchema("tmcore").AlterColumn("UpdatedBy").AsGuid().NotNullable();
            }
        }
    }
}
