/*
 * Designer for the intelligent form extractor activity; its code only loads the XAML layout.
 */
using System.Activities.Presentation;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction
{
    // Interaction logic for IntelligentFormExtractorDesigner.xaml
    public partial class IntelligentFormExtractorDesigner : ActivityDesigner
    {
        public IntelligentFormExtractorDesigner()
        {
            InitializeComponent();
        }
    }
}
