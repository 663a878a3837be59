using System.Activities.Presentation;

namespace UiPath.Presentations.Activities.Design
{
    public partial class FontSizeFormatSlideModificationDesigner : ActivityDesigner
    {
        /// <summary>
        /// Designer for a font-size modification; its layout is defined in XAML.
        /// </summary>
        public FontSizeFormatSlideModificationDesigner()
        {
            InitializeComponent();
        }
    }
}
