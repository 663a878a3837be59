using System;

namespace UiPath.Studio.Plugin.Workflow.Contracts.Services
{
    /// <summary>
    /// The result of an endpoint call that returns nothing.
    /// </summary>
    [Serializable]
    public sealed class Void
    {
    }
}
