using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Navigation;
using UiPath.Studio.Shared.Utilities;

namespace UiPath.Studio.App.Desktop.Behaviors
{
    /// <summary>
    /// Opens the documentation links of a window: a hyperlink of its content that asks to navigate
    /// opens its page (a relative link under the help address) in the browser.
    /// </summary>
    public class OpenDocumentationBehavior : BehaviorBase<Window>
    {
        protected override void OnAttached()
        {
            AssociatedObject.AddHandler(Hyperlink.RequestNavigateEvent, new RequestNavigateEventHandler(OnRequestNavigate));
        }

        protected override void OnDetaching()
        {
            AssociatedObject.RemoveHandler(Hyperlink.RequestNavigateEvent, new RequestNavigateEventHandler(OnRequestNavigate));
        }

        private static void OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            if (e.Uri == null)
            {
                return;
            }

            Process.Start(new ProcessStartInfo(UrlHelper.GetHelpUrl(e.Uri.OriginalString)) { UseShellExecute = true });
            e.Handled = true;
        }
    }
}
