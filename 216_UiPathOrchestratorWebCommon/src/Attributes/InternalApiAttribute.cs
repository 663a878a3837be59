using System;
using Microsoft.AspNetCore.Mvc.ApiExplorer;

namespace UiPath.Orchestrator.Web.Common.Attributes
{
    /// <summary>
    /// Marks an endpoint for the product's own callers: it is left out of the published API
    /// description.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class InternalApiAttribute : Attribute, IApiDescriptionVisibilityProvider
    {
        public bool IgnoreApi => true;
    }
}
