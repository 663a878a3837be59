using System.Activities;
using System.Activities.Presentation;
using System.Windows;

namespace UiPath.Shared.Activities.Design
{
    /// <summary>
    /// Designer of a parent activity whose children, of type <typeparamref name="TChild"/>, stand in the activities of
    /// the parent's Body sequence; its add button (ButtonBase_OnClickHandler in the XAML) appends a new child.
    /// </summary>
    public abstract class ParentActivityDesigner<TChild> : ActivityDesigner
        where TChild : Activity, new()
    {
        /// <summary>Adds a new child at the end of the parent's Body; nothing without a model item or body.</summary>
        protected void ButtonBase_OnClickHandler(object sender, RoutedEventArgs e)
        {
            ModelItem?.Properties.Find("Body")?.Value?.Properties.Find("Activities")?.Collection?.Add(new TChild());
        }
    }
}
