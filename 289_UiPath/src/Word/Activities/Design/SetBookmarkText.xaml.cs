namespace UiPath.Word.Activities.Design
{
    /// <summary>
    /// Interaction logic for SetBookmarkTextDesigner.xaml
    /// </summary>
    public partial class SetBookmarkTextDesigner
    {
        public SetBookmarkTextDesigner()
        {
            // Builds the layout declared in the XAML; nothing else runs here.
            InitializeComponent();
        }
    }
}
