/*
 * A WPF user control whose OutlineContent slot shows whatever element a caller hands in, replacing
 * the previous one.
 */
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling
{
    /// <summary>
    /// Hosts a swappable outline view.
    /// </summary>
    public partial class OutlineViewHost : UserControl
    {
        public OutlineViewHost()
        {
            InitializeComponent();
        }

        public void SetOutlineViewContent(UIElement outlineView)
        {
            // Null leaves the current outline displayed rather than clearing it.
            if (outlineView is null)
            {
                return;
            }

            OutlineContent.Content = outlineView;
        }
    }
}
