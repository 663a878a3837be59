/*
 * Code-behind for the SaveImage activity designer; the constructor's only work is loading its XAML
 * layout.
 */
using System.Activities.Presentation.Model;
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Core.Activities.Design
{
    /// <summary>
    /// Interaction logic for SaveImageDesigner.xaml
    /// </summary>
    public partial class SaveImageDesigner
    {
        public SaveImageDesigner()
        {
            InitializeComponent();
        }
    }
}
