/*
 * Code-behind whose constructor does nothing beyond loading the XAML markup.
 */
using System.Activities.Presentation;

namespace UiPath.Excel.Activities.Design
{
    public partial class EmptyActivity
    {
        public EmptyActivity() {
            InitializeComponent();
        }
    }
}
