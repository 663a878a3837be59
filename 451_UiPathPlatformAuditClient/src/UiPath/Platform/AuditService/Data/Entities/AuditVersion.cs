namespace UiPath.Platform.AuditService.Data.Entities
{
    /// <summary>
    /// Schema version of an audit event.
    /// </summary>
    public enum AuditVersion
    {
        V1
    }
}
