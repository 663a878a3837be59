namespace UiPath.DU.AiFabricClient
{
    /// <summary>
    /// The ML skills part of the AI Fabric service API, as the integration client exposes it.
    /// </summary>
    public interface IMLSkillsAPIs
    {
    }

    /// <summary>
    /// The audit log part of the AI Fabric service API, as the integration client exposes it.
    /// </summary>
    public interface IAuditLogsAPIs
    {
    }
}
