/*
 * Code-behind for an activity designer that adds no logic of its own; the constructor only calls
 * InitializeComponent to load the XAML-defined layout.
 */
using System.Activities.Presentation;
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Presentations.Activities.Design
{
    /// <summary>
    /// Interaction logic for CopyPasteSlideDesigner.xaml
    /// </summary>
    public partial class CopyPasteSlideDesigner : ActivityDesigner
    {
        public CopyPasteSlideDesigner()
        {
            InitializeComponent();
        }
    }
}
