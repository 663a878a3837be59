namespace UiPath.Core.Activities.Design
{
    /// <summary>Designer of the code activity: a button that opens the code editor.</summary>
    public partial class InvokeCodeDesigner
    {
        public InvokeCodeDesigner()
        {
            InitializeComponent();
        }

        /// <summary>Opens the code editor on this activity; OK writes the edited code back.</summary>
        private void EditCodeButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            new CodeEditor().ShowDialog(ModelItem);
        }
    }
}
