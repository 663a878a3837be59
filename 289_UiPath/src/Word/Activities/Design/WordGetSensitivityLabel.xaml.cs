namespace UiPath.Word.Activities.Design
{
    /// <summary>
    /// Interaction logic for WordGetSensitivityLabelDesigner.xaml
    /// </summary>
    public partial class WordGetSensitivityLabelDesigner
    {
        public WordGetSensitivityLabelDesigner()
        {
            // Builds the layout declared in the XAML; nothing else runs here.
            InitializeComponent();
        }
    }
}
