using System.Activities;
using System.Activities.Presentation;

namespace UiPath.Shared.Activities.Design
{
    /// <summary>
    /// Designer of a parent activity whose children are of the abstract type <typeparamref name="TChild"/>; they
    /// stand in the activities of the parent's Body sequence, and the designer adds the one the user picks.
    /// </summary>
    public abstract class ParentActivityDesignerForAbstractChildren<TChild> : ActivityDesigner
        where TChild : Activity
    {
        /// <summary>Adds the child at the end of the parent's Body; nothing without a model item or body.</summary>
        protected void AddChildActivity(TChild child)
        {
            ModelItem?.Properties.Find("Body")?.Value?.Properties.Find("Activities")?.Collection?.Add(child);
        }
    }
}
