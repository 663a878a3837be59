using System.Activities;
using System.Activities.Presentation;
using System.Windows.Data;

namespace UiPath.Studio.Plugin.Workflow.Components.ActivityDesigners
{
    /// <summary>
    /// The designer of a workflow's root, its activity builder (registered for ActivityBuilder by the
    /// activities registration): it shows the workflow's activity (the builder's Implementation),
    /// where an activity can also be dropped while the workflow is empty.
    /// </summary>
    public class ActivityTypeDesigner : WorkflowViewElement
    {
        public ActivityTypeDesigner()
        {
            var presenter = new WorkflowItemPresenter();
            presenter.SetBinding(WorkflowItemPresenter.ItemProperty, new Binding($"{nameof(ModelItem)}.{nameof(ActivityBuilder.Implementation)}")
            {
                Source = this,
                Mode = BindingMode.TwoWay,
            });
            Content = presenter;
        }
    }
}
