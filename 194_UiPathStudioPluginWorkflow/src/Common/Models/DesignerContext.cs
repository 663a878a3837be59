using System;

namespace UiPath.Studio.Plugin.Workflow.Common.Models
{
    /// <summary>
    /// A place in an open workflow: the designer's workflow id and an activity in it.
    /// </summary>
    public interface IDesignerContext
    {
        string WorkflowId { get; }

        string ActivityId { get; }
    }

    /// <summary>
    /// A place in an open workflow, such as where a run paused; it crosses between the studio's
    /// domains, so it is serializable.
    /// </summary>
    [Serializable]
    public class DesignerContext : IDesignerContext
    {
        public string WorkflowId { get; set; }

        public string ActivityId { get; set; }
    }
}
