using System.Activities.Presentation;

namespace UiPath.Callout.Activity.Design
{
    /// <summary>
    /// The activity's designer on the workflow canvas: the default activity look, with its
    /// properties edited in the property grid.
    /// </summary>
    public class CalloutActivityDesigner : ActivityDesigner
    {
    }
}
