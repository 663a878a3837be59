namespace UiPath.Orchestrator.Core.Audit
{
    public interface IAuditorProvider
    {
        /// <summary>
        /// The auditor in use for the current scope. It can be replaced.
        /// </summary>
        IAuditor Current { get; set; }

        /// <summary>
        /// Names the audited entity of the current auditor; nothing happens without one.
        /// </summary>
        void SetCurrentDisplayName(string displayName)
        {
            if (Current?.Info != null)
            {
                Current.Info.DisplayName = displayName;
            }
        }
    }
}
