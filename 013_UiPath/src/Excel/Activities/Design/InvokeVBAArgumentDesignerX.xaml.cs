namespace UiPath.Excel.Activities.Design
{
    /// <summary>
    /// Interaction logic for InvokeVBAArgumentDesignerX.xaml
    /// </summary>
    public partial class InvokeVBAArgumentDesignerX
    {
        /// <summary>
        /// Designer for one VBA argument; its XAML declares no content of its own.
        /// </summary>
        public InvokeVBAArgumentDesignerX()
        {
            InitializeComponent();
        }
    }
}
