using System.Collections.Generic;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.DataBaseServer.Shared.Models.Workflow.Activity.Interfaces;

namespace UiPath.Studio.DataBaseServer.Shared.Models.Workflow
{
    /// <summary>
    /// A parsed activity: its id and its properties.
    /// </summary>
    public class ActivityModel : IWorkflowElementInternal
    {
        public string Id { get; private set; }

        public IWorkflowElement ImmediateParent { get; set; }

        public List<IMemberModel> Properties { get; } = new List<IMemberModel>();

        public void SetId(string id)
        {
            Id = id;
        }
    }
}
