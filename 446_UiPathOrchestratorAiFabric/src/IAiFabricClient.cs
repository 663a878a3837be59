using UiPath.Orchestrator.AiFabric;

namespace UiPath.Orchestrator.AiFabric
{
    /// <summary>
    /// A client to consume AI-Fabric APIs
    /// </summary>
    public interface IAiFabricClient
    {
        /// <summary>
        /// Entry point for the ML skill calls.
        /// </summary>
        IMLSkills MLSkillsAPIs { get; }
    }
}
