namespace UiPath.Orchestrator.Application.Dto.AdministrativeService
{
    /// <summary>
    /// A foreign key: the column of this table (FkColumn) that points at the column PkColumn of
    /// the table PkTable, written with its schema as [schema].[name].
    /// </summary>
    public class AssociationDto
    {
        public string FkColumn { get; set; }

        public string PkTable { get; set; }

        public string PkColumn { get; set; }
    }
}
