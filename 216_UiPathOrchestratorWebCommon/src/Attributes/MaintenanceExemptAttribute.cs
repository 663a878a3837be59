using System;

namespace UiPath.Orchestrator.Web.Common.Attributes
{
    /// <summary>
    /// Marks a controller or action that stays reachable while the service is in maintenance.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true)]
    public sealed class MaintenanceExemptAttribute : Attribute
    {
    }
}
