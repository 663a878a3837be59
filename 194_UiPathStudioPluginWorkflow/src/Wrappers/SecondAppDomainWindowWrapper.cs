/*
 * Wraps a WPF window so that ShowDialog shows it modally, centered on the main window through
 * WindowUtils, and returns that dialog result.
 */
using System.Windows;
using UiPath.Studio.App.Desktop.Windows;

namespace UiPath.Studio.Plugin.Workflow.Wrappers
{
    internal class SecondAppDomainWindowWrapper : WindowWrapperBase
    {
        public SecondAppDomainWindowWrapper(Window window) : base(window) { }

        public override bool? ShowDialog()
        {
            return WindowUtils.ShowDialogCenteredOnMainWindow(_window);
        }
    }
}
