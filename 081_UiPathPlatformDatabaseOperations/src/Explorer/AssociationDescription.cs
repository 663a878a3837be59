/*
 * One foreign key: the referenced table, the local column and the referenced column.
 */
namespace UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer
{
    public class AssociationDescription
    {
        public TableDescription Reference { get; set; }
        public string PkColumn { get; set; }
        public string FkColumn { get; set; }
    }
}
