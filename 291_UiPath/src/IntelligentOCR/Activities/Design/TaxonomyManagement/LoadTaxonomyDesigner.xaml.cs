/*
 * Activity designer whose code-behind only initializes its XAML layout.
 */
using System.Activities.Presentation;

namespace UiPath.IntelligentOCR.Activities.Design.TaxonomyManagement
{
    public partial class LoadTaxonomyDesigner : ActivityDesigner
    {
        public LoadTaxonomyDesigner()
        {
            InitializeComponent();
        }
    }
}
