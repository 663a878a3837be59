namespace UiPath.Studio.Plugin.Workflow.DataManager
{
    /// <summary>
    /// Interaction logic for DataManagerControl.xaml
    /// </summary>
    public partial class DataManagerControl
    {
        /// <summary>
        /// Hosts only the generic tree view; its content is supplied elsewhere.
        /// </summary>
        public DataManagerControl()
        {
            InitializeComponent();
        }
    }
}
