using System.Activities.Presentation;
using System.Windows;

namespace UiPath.IntelligentOCR.Activities.Design
{
    /// <summary>
    /// The designer of activities that the designer hides: it shows nothing.
    /// </summary>
    public class EmptyDesigner : ActivityDesigner
    {
        public EmptyDesigner()
        {
            Visibility = Visibility.Collapsed;
        }
    }
}
