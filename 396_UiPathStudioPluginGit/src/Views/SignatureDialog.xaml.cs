/*
 * Window code-behind with no logic beyond loading its markup.
 */
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Plugin.Git.ViewModels;

namespace UiPath.Studio.Plugin.Git.Views
{
    public partial class SignatureDialog : BaseWindow
    {
        public SignatureDialog()
        {
            InitializeComponent();
        }
    }
}
