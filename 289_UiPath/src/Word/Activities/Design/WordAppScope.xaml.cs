namespace UiPath.Word.Activities.Design
{
    /// <summary>
    /// Interaction logic for WordAppScopeDesigner.xaml
    /// </summary>
    public partial class WordAppScopeDesigner
    {
        public WordAppScopeDesigner()
        {
            // Builds the layout declared in the XAML; nothing else runs here.
            InitializeComponent();
        }
    }
}
