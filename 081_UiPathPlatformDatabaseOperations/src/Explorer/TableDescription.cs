/*
 * One table's schema, name, columns and outgoing foreign-key associations; FullTableName gives the
 * bracketed key that the explorer's lookups use.
 */
namespace UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer
{
    public class TableDescription
    {
        public string Name { get; set; }
        public string Schema { get; set; }
        public bool SelfReferencing { get; set; }
        public string FullTableName => $"[{Schema}].[{Name}]";
        public List<ColumnDescription> Columns { get; } = new();
        public List<AssociationDescription> Associations { get; } = new();
    }
}
