/*
 * For each listed table, replaces a multi-column primary key with a new Id key and keeps the old
 * columns unique through an index; Down reverses this. TableUpdateInfo names a table, its former
 * key columns and an optional view to refresh after the change.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.Common.Database;

public abstract class CompositePKRemovalMigrationBase : Migration
{
    protected abstract List<TableUpdateInfo> Tables { get; }
    protected abstract string SchemaName { get; }

    public override void Up()
    {
        foreach (TableUpdateInfo t in Tables)
        {
            // Id is added as NOT NULL with a default, so existing rows get a value during the add.
            Execute.Sql($@"
                        ALTER TABLE [{SchemaName}].[{t.TableName}] 
                        ADD Id UNIQUEIDENTIFIER NOT NULL 
                        CONSTRAINT DF_{t.TableName}_Id DEFAULT (dbo.FastGuid(NEWID()))
                    ");

            // The old key is dropped before the new one is created because both use the same PK_
            // name.
            Delete.PrimaryKey("PK_" + t.TableName)
                .FromTable(t.TableName)
                .InSchema(SchemaName);

            Create.PrimaryKey("PK_" + t.TableName).OnTable(t.TableName)
                .WithSchema(SchemaName)
                .Column("Id");

            // The index name joins the columns, e.g. table Links with columns A and B gives
            // UQ_Links_A_B; Down builds the same name to drop it.
            var ix = Create.Index("UQ_" + t.TableName + "_" + String.Join("_", t.IxColumns))
                .OnTable(t.TableName)
                .InSchema(SchemaName);
            t.IxColumns.ToList().ForEach(col =>
            {
                ix = ix.OnColumn(col).Ascending();
            });
            ix = ix.WithOptions().Unique();

            // sp_refreshview updates the view's stored metadata so that it matches the changed
            // columns.
            if (t.RefreshView != null)
            {
                Execute.Sql($"EXEC sp_refreshview N'[{SchemaName}].[{t.RefreshView}]'");
            }
        }
    }

    public override void Down()
    {
        foreach (var t in Tables)
        {
            Delete.Index("UQ_" + t.TableName + "_" + String.Join("_", t.IxColumns))
                .OnTable(t.TableName)
                .InSchema(SchemaName);

            Delete.PrimaryKey("PK_" + t.TableName)
                .FromTable(t.TableName)
                .InSchema(SchemaName);

            // Puts the key back on the former columns in their listed order before Id is dropped.
            Create.PrimaryKey("PK_" + t.TableName).OnTable(t.TableName)
                .WithSchema(SchemaName)
                .Columns(t.IxColumns.ToArray());

            Delete.Column("Id").FromTable(t.TableName).InSchema(SchemaName);

            if (t.RefreshView != null)
            {
                Execute.Sql($"EXEC sp_refreshview N'[{SchemaName}].[{t.RefreshView}]'");
            }
        }
    }
}

public struct TableUpdateInfo
{
    public TableUpdateInfo(string tableName, string[] ixColumns, string refreshView = null)
    {
        TableName = tableName;
        IxColumns = ixColumns;
        RefreshView = refreshView;
    }

    public string TableName { get; set; }
    public string[] IxColumns { get; set; }
    public string RefreshView { get; set; }
}
