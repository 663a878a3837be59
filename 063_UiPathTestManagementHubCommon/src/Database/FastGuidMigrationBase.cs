/*
 * Two FluentMigrator base classes that replace the default value of the Id column in each listed
 * table. FastGuidMigrationBase drops a named default if there is one and adds
 * dbo.FastGuid(NEWID()); its Down drops that default and restores NEWID().
 * FastGuidSeqMigrationBase gives each table an INT sequence named <table>_Seq and a default of
 * dbo.FastGuidSeq over NEWID() and that sequence; its Down drops both and adds a FastGuid default
 * back. Subclasses supply the table map and the schema.
 */
using FluentMigrator;
using System.Collections.Generic;

namespace UiPath.TestManagementHub.Common.Database
{
    public abstract class FastGuidMigrationBase: Migration
    {
        /// <summary>
        /// Keyed by table name. constraintName is the existing Id default to drop, or null when
        /// there is none; doNotCreateDefaultConstraint set to true skips adding the FastGuid
        /// default. Example: ("Runs", (null, false)) drops nothing and adds DF_Runs_Id.
        /// </summary>
        protected abstract Dictionary<string, (string constraintName, bool doNotCreateDefaultConstraint)> Tables { get; }
        protected abstract string SchemaName { get; }

        public override void Up()
        {
            foreach (var (tableName, (constraintName, doNotCreateDefaultConstraint)) in Tables)
            {
                if (constraintName != null)
                {
                    Execute.Sql($@"
                            ALTER TABLE [{SchemaName}].[{tableName}] DROP CONSTRAINT {constraintName}
                        ");
                }
                if(!doNotCreateDefaultConstraint)
                {
                    // The dropped constraint's name is reused, or DF_<table>_Id when none was
                    // given, and Down derives the name by the same rule.
                    Execute.Sql($@"
                            ALTER TABLE [{SchemaName}].[{tableName}] ADD CONSTRAINT {constraintName ?? "DF_" + tableName + "_Id"} DEFAULT (dbo.FastGuid(NEWID())) FOR Id
                        ");
                }
            }
        }

        /// <summary>
        /// Steps run in reverse of Up: the FastGuid default goes first, then a NEWID() default
        /// returns only when Up had dropped a named one.
        /// </summary>
        public override void Down()
        {
            foreach (var (tableName, (constraintName, doNotCreateDefaultConstraint)) in Tables)
            {
                if(!doNotCreateDefaultConstraint)
                {
                    Execute.Sql($@"
                            ALTER TABLE [{SchemaName}].[{tableName}] DROP CONSTRAINT {constraintName ?? "DF_" + tableName + "_Id"} 
                        ");
                }
                if (constraintName != null)
                {
                    Execute.Sql($@"
                            ALTER TABLE [{SchemaName}].[{tableName}] ADD CONSTRAINT {constraintName} DEFAULT (NEWID()) FOR Id
                        ");
                }
            }
        }
    }

    public abstract class FastGuidSeqMigrationBase : Migration
    {
        /// <summary>
        /// Maps each table to the name Down gives its restored default; null falls back to
        /// DF_&lt;table&gt;_Id.
        /// </summary>
        protected virtual Dictionary<string, string> Tables { get; }
        protected virtual string SchemaName { get; }

        public override void Up()
        {
            foreach (var (tableName, constraintName) in Tables)
            {
                // Drops the current Id default by column rather than by name, so the new
                // constraint can be added.
                Delete.DefaultConstraint()
                   .OnTable(tableName)
                   .InSchema(SchemaName)
                   .OnColumn("Id");
                // The sequence has to exist before the default that calls NEXT VALUE FOR on it is
                // added.
                Execute.Sql($@"
                    CREATE SEQUENCE [{SchemaName}].[{tableName + "_Seq"}]
                        AS [INT]
                        START WITH 1
                        MINVALUE 1
                        MAXVALUE 2147483647
                        INCREMENT BY 1
                        CACHE 100 
                ");

                Execute.Sql($@"
                    ALTER TABLE [{SchemaName}].[{tableName}] ADD CONSTRAINT {"DF_" + tableName + "_Id"} DEFAULT (dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR [{SchemaName}].[{tableName + "_Seq"}] )) FOR Id
                ");
            }
        }

        public override void Down()
        {
            foreach (var (tableName, constraintName) in Tables)
            {
                // The default references the sequence, so it is removed before the sequence is
                // dropped.
                Delete.DefaultConstraint()
                    .OnTable(tableName)
                    .InSchema(SchemaName)
                    .OnColumn("Id");
                Delete.Sequence(tableName+"_Seq")
                    .InSchema(SchemaName);
                Execute.Sql($@"
                    ALTER TABLE [{SchemaName}].[{tableName}] ADD CONSTRAINT {constraintName ?? "DF_" + tableName + "_Id"} DEFAULT (dbo.FastGuid(NEWID())) FOR Id
                ");
            }
        }
    }
}
