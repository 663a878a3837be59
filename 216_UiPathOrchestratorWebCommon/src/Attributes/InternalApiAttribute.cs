using System;

namespace UiPath.Orchestrator.Web.Common.Attributes
{
    /// <summary>
    /// Marks an API that the server's own front end and services call, which the public API
    /// documentation leaves out.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class InternalApiAttribute : Attribute
    {
    }
}
