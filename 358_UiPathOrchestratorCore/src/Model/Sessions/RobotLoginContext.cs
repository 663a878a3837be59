namespace UiPath.Orchestrator.Core.Model.Sessions
{
    /// <summary>
    /// The tenant (and folder) that a robot's key signs in to.
    /// </summary>
    public class RobotLoginContext
    {
        public string TenancyName { get; set; }
        public int? TenantId { get; set; }
        public long? OrganizationUnitId { get; set; }
    }
}
