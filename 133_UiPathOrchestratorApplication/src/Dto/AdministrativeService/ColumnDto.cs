namespace UiPath.Orchestrator.Application.Dto.AdministrativeService
{
    public class ColumnDto
    {
        public string Name { get; set; }
    }
}
