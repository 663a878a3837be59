/*
 * Builds this page from its markup; the partial class holds no further logic.
 */
using ActiproSoftware.Windows.Controls.Wizard;
using System.Windows.Controls;

namespace UiPath.Studio.Plugin.Workflow.Publish
{
    public partial class TemplateInfoPage
    {
        public TemplateInfoPage()
        {
            InitializeComponent();
        }
    }
}
