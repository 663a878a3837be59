/*
 * WPF user control whose layout comes entirely from its companion XAML markup.
 */
using System.Windows.Controls;

namespace UiPath.Studio.SourceControl.Shared.Views.Authentication
{
    public partial class HttpAuthenticationSelectorControl : UserControl
    {
        public HttpAuthenticationSelectorControl()
        {
            // Loads the XAML-declared visual tree; named child elements stay null until this runs.
            InitializeComponent();
        }
    }
}
