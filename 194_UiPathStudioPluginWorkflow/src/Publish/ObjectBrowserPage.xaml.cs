namespace UiPath.Studio.Plugin.Workflow.Publish
{
    public partial class ObjectBrowserPage
    {
        /// <summary>
        /// Wizard page listing the applications of the UI library that is published.
        /// </summary>
        public ObjectBrowserPage()
        {
            InitializeComponent();
        }
    }
}
