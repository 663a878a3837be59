/*
 * Designer for the form extractor activity; its code only loads the XAML layout.
 */
using System.Activities.Presentation;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction
{
    // Interaction logic for FormExtractorDesigner.xaml
    public partial class FormExtractorDesigner : ActivityDesigner
    {
        public FormExtractorDesigner()
        {
            InitializeComponent();
        }
    }
}
