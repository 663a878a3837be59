/*
 * Resource dictionary of editor templates, loaded from its XAML on construction.
 */
namespace UiPath.Core.Activities.Design
{
    public partial class EditorResources : System.Windows.ResourceDictionary
    {
        public EditorResources()
        {
            InitializeComponent();
        }
    }
}
