namespace UiPath.Word.Activities.Design
{
    /// <summary>
    /// Interaction logic for WordAddSensitivityLabelDesigner.xaml
    /// </summary>
    public partial class WordAddSensitivityLabelDesigner
    {
        public WordAddSensitivityLabelDesigner()
        {
            // Builds the layout declared in the XAML; nothing else runs here.
            InitializeComponent();
        }
    }
}
