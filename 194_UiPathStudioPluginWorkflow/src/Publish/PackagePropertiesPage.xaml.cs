/*
 * Code-behind whose constructor only loads this page's markup-defined content.
 */
using System.Windows.Controls;

namespace UiPath.Studio.Plugin.Workflow.Publish
{
    public partial class PackagePropertiesPage
    {
        public PackagePropertiesPage()
        {
            InitializeComponent();
        }
    }
}
