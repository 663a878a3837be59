/*
 * Loads the designer's XAML-defined layout; the class adds no logic.
 */
namespace UiPath.Word.Activities.Design
{
    public partial class WordWriteTextDesigner
    {
        public WordWriteTextDesigner()
        {
            InitializeComponent();
        }
    }
}
