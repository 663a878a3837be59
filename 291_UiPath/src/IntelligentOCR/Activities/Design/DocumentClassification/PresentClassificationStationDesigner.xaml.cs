/*
 * Designer code-behind that only loads its XAML; it contains no other logic.
 */
namespace UiPath.IntelligentOCR.Activities.Design.DocumentClassification
{
    /// <summary>
    /// Interaction logic for PresentClassificationStationDesigner.xaml
    /// </summary>
    public partial class PresentClassificationStationDesigner
    {
        public PresentClassificationStationDesigner()
        {
            this.InitializeComponent();
        }
    }
}
