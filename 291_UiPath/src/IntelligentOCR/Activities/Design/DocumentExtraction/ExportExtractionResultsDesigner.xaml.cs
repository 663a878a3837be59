/*
 * Designer for the export extraction results activity; its code only loads the XAML layout.
 */
using System.Activities.Presentation;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction
{
    // Interaction logic for ExportExtractionResultsDesigner.xaml
    public partial class ExportExtractionResultsDesigner : ActivityDesigner
    {
        public ExportExtractionResultsDesigner()
        {
            InitializeComponent();
        }
    }
}
