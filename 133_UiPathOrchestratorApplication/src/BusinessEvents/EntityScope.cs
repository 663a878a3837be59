namespace UiPath.Orchestrator.Application.BusinessEvents
{
    /// <summary>
    /// Scope of the entity that a business event is about.
    /// </summary>
    public enum EntityScope
    {
        Tenant,
        Folder,
        Global
    }
}
