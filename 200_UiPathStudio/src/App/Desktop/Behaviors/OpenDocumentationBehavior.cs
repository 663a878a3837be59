using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using UiPath.Studio.Shared.Utilities;

namespace UiPath.Studio.App.Desktop.Behaviors
{
    /// <summary>
    /// F1 in the window opens the help: the page that <see cref="Link"/> names under the help address
    /// (the help address itself when it names none); nothing opens while the host set no help address.
    /// </summary>
    public class OpenDocumentationBehavior : BehaviorBase<Window>
    {
        /// <summary>The help page, relative to the help address or absolute; null for the help address itself.</summary>
        public string Link { get; set; }

        protected override void Initialize()
        {
            base.Initialize();
            AssociatedObject.PreviewKeyDown += OnPreviewKeyDown;
        }

        protected override void Clear()
        {
            base.Clear();
            AssociatedObject.PreviewKeyDown -= OnPreviewKeyDown;
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.F1)
            {
                return;
            }

            var url = UrlHelper.GetHelpUrl(Link ?? string.Empty);
            if (!string.IsNullOrEmpty(url))
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }

            e.Handled = true;
        }
    }
}
