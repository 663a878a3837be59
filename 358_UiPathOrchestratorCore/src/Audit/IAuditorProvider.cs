namespace UiPath.Orchestrator.Core.Audit
{
    public interface IAuditorProvider
    {
        /// <summary>
        /// The auditor in use for the current scope. It can be replaced.
        /// </summary>
        IAuditor Current { get; set; }
    }
}
