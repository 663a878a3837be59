/*
 * Data holders describing a database table: its name, schema, associated table names and typed
 * columns. They have no behaviour of their own.
 */
namespace UiPath.TestManagementHub.WebAPI.TenantMove;

public class ColumnDto
{
    public string Name { get; set; }
    public string Type { get; set; }
    public bool IsPrivateKey { get; set; }
}

public class TableInfoDto
{
    public string Name { get; set; }
    public string Schema { get; set; }
    public List<string> AssociatedTables { get; set; }
    public List<ColumnDto> Columns { get; set; }

    public string TypeName { get; set; }
}
