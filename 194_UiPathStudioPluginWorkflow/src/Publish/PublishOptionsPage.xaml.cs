/*
 * Constructs the page from its markup; the class adds nothing else.
 */
using System.Windows.Controls;

namespace UiPath.Studio.Plugin.Workflow.Publish
{
    public partial class PublishOptionsPage
    {
        public PublishOptionsPage()
        {
            InitializeComponent();
        }
    }
}
