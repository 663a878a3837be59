using System.Collections.Generic;
using UiPath.Studio.ObjectBrowser.ProjectReferences.Models.Interfaces;
using UiPath.Studio.ObjectBrowser.Services.FindReferences;

namespace UiPath.Studio.ObjectBrowser.ProjectReferences.Models
{
    /// <summary>
    /// An activity of a workflow that refers to objects of the library, or that has content that can be added to it.
    /// </summary>
    public class ActivityWithReference : ProjectReferenceModelBase
    {
        public ActivityWithReference(IFindActivityWithReferenceResult model, WorkflowNodeModel workflow)
        {
            Model = model;
            Workflow = workflow;
            Name = model?.Name;
        }

        /// <summary>The find result of the activity (its id, type and place in the workflow).</summary>
        public IFindActivityWithReferenceResult Model { get; }

        public WorkflowNodeModel Workflow { get; }

        public ActivityReferenceStatus? Status { get; set; }

        public IReadOnlyCollection<ActivityObjectReference> ObjectReferences { get; set; }

        /// <summary>The content kinds the activity supports; null when it supports none.</summary>
        public IReadOnlyCollection<ActivitySupportedContent> SupportedContent { get; set; }

        public bool HasContent() => SupportedContent?.Count > 0;

        public override IReadOnlyCollection<IProjectReferenceModel> GetChildren(bool refresh = false) => Concat(ObjectReferences, SupportedContent);
    }
}
