namespace UiPath.Orchestrator.Application.Dto.AdministrativeService
{
    public class ColumnDto
    {
        public string Name { get; set; }

        public string Type { get; set; }

        public bool IsNullable { get; set; }
    }
}
