namespace UiPath.Orchestrator.Core.Model.Management
{
    /// <summary>
    /// A reference from a table's column (FkColumn) to the key column (PkColumn) of another table.
    /// </summary>
    public class AssociationInfo
    {
        public TableInfo Reference { get; set; }

        public string PkColumn { get; set; }

        public string FkColumn { get; set; }
    }
}
