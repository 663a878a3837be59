namespace UiPath.Orchestrator.Application.MultiTenancy.Dto
{
    /// <summary>
    /// A tenant as the application services hand it out: its id and name.
    /// </summary>
    public class TenantDto
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
