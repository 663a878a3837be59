namespace UiPath.Excel.Activities.Design
{
    /// <summary>
    /// Interaction logic for ExecuteMacroArgumentDesignerX.xaml
    /// </summary>
    public partial class ExecuteMacroArgumentDesignerX
    {
        /// <summary>
        /// Designer for one macro argument; its XAML declares no content of its own.
        /// </summary>
        public ExecuteMacroArgumentDesignerX()
        {
            InitializeComponent();
        }
    }
}
