using System.Data;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Interfaces;

/// <summary>
/// The stored form of a generated typed data table (or row): its id, the IdRef of the activity it
/// was made for, its kind (DataTable or DataRow), its schema hash and its columns.
/// </summary>
public sealed class TypedDataTableDto
{
    public int Id { get; set; }

    public string IdRef { get; set; }

    /// <summary>The name of the kind the type was generated for, resolvable by Type.GetType.</summary>
    public string DataType { get; set; }

    public string Hash { get; set; }

    public List<DataColumnDto> Columns { get; set; } = new();
}

/// <summary>A stored data table column: its name and its type's assembly-qualified name.</summary>
public sealed class DataColumnDto
{
    public string ColumnName { get; set; }

    public string DataType { get; set; }

    public static DataColumnDto FromDataColumn(DataColumn column) => new DataColumnDto
    {
        ColumnName = column.ColumnName,
        DataType = column.DataType?.AssemblyQualifiedName
    };

    /// <summary>The column again; a type that cannot be resolved gives an object column.</summary>
    public DataColumn ToDataColumn()
        => new DataColumn(ColumnName, (DataType == null ? null : Type.GetType(DataType)) ?? typeof(object));
}
