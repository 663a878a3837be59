using System.Activities.Presentation.Model;
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Core.Activities.Design
{
    /// <summary>
    /// Interaction logic for SetTextToClipboardDesigner.xaml
    /// </summary>
    public partial class SetTextToClipboardDesigner
    {
        public SetTextToClipboardDesigner()
            : base()
        {
            InitializeComponent();
        }
    }
}
