namespace UiPath.Orchestrator.Application.MultiTenancy.Dto
{
    /// <summary>
    /// A tenant as the application services hand it out: its id, key, names and state.
    /// </summary>
    public class TenantDto
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Key { get; set; }

        public string DisplayName { get; set; }

        public bool IsActive { get; set; }
    }
}
