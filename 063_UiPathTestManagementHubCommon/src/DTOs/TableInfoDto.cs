/*
 * Describes a database table by schema, name, columns and linked tables, prints itself as
 * schema.name, and can copy itself.
 */
namespace UiPath.TestManagementHub.Common.DTOs;

public class TableInfoDto
{
    public string Name { get; set; }
    public string Schema { get; set; }
    public List<TableInfoDto> AssociatedTables { get; set; }
    public List<ColumnDto> Columns { get; set; }
    public string TypeName { get; set; }
    public string TableNameWithSchema => Schema + "." + Name;
    /// <summary>
    /// Gives null when Columns is null; Single throws unless exactly one column has IsPrivateKey
    /// set.
    /// </summary>
    public ColumnDto PkColumn => Columns?.Single(c => c.IsPrivateKey);


    public override string ToString()
    {
        return TableNameWithSchema;
    }
    /// <summary>
    /// Columns are copied one by one, but the new AssociatedTables list holds the same table
    /// objects; a null Columns or AssociatedTables throws.
    /// </summary>
    public TableInfoDto Copy()
    {
        return new TableInfoDto
        {
            TypeName = TypeName,
            Schema = Schema,
            Name = Name,
            Columns = Columns.Select(c => new ColumnDto
            {
                Name = c.Name,
                Type = c.Type,
                IsPrivateKey = c.IsPrivateKey
            }).ToList(),
            AssociatedTables = new(AssociatedTables)
        };
    }
}
