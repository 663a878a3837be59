/*
 * Sets up the buttons of the lock-conflict message box depending on whether the request names a
 * desired access. Without one, the box offers Yes captioned break lock, No captioned read-only,
 * and Cancel, defaulting to No; with one, it offers only OK captioned break lock and Cancel,
 * defaulting to Cancel.
 */
using UiPath.Studio.SourceControl.Shared.LocalizationResources;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using System.Windows;

namespace UiPath.Studio.SourceControl.Shared.Services.UI
{
    public class BaseBreakLockWizard
    {
        internal void AddBreakLockOptions(IBeginAccessArgs args, IMessageBoxBuilder builder)
        {
            if (args.DesiredAccess == null)
            {
                builder
                    .WithButtonSet(MessageBoxButton.YesNoCancel,
                        new MessageBoxButtonCaptions
                        {
                            Yes = Resources.BreakLock,
                            No = Resources.ReadOnlyCaption
                        })
                    .WithDefaultResult(MessageBoxResult.No);
            }
            else
            {
                builder
                    .WithButtonSet(MessageBoxButton.OKCancel,
                        new MessageBoxButtonCaptions
                        {
                            Ok = Resources.BreakLock
                        })
                    .WithDefaultResult(MessageBoxResult.Cancel);
            }
        }
    }
}
