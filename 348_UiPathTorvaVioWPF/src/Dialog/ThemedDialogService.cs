/*
 * Implements IDialogService with ThemedMessageBox windows and the standard OpenFileDialog. Message
 * boxes are built and shown through Application.Current.Dispatcher.Invoke, so the yes/no and
 * message calls can come from a background thread while the window is created on the UI thread.
 * The chosen yes or no action then runs on the caller's thread. An owner passed to a call takes
 * precedence over the one given to the constructor.
 */
using UiPath.TorvaVio.Utils.FileSystem;
using System;
using System.Windows;
using Microsoft.Win32;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.WPF.Properties;

namespace UiPath.TorvaVio.WPF.Dialog
{
    internal class ThemedDialogService : IDialogService
    {
        /// <summary>
        /// The fallback owner for message boxes and the owner of the file dialog; it may be null.
        /// </summary>
        private readonly Window _owner;

        public ThemedDialogService(Window owner = null)
        {
            _owner = owner;
        }

        public bool ShowYesNo(string caption, string text, Action yesAction, Action noAction = null, Window owner = null)
        {
            // Invoke blocks until the modal box closes and returns its result; yesAction or
            // noAction runs only if it is not null.
            bool messageBoxResult = Application.Current.Dispatcher.Invoke(() => ShowDialog(caption, text, hasChoice: true, owner: owner));
            if (messageBoxResult)
            {
                if (yesAction != null)
                {
                    yesAction();
                }
            }
            else if (noAction != null)
            {
                noAction();
            }

            return messageBoxResult;
        }

        public void ShowMessage(string text, Window owner = null)
        {
            Application.Current.Dispatcher.Invoke(() => ShowDialog(UiPath_TorvaVio_WPF.DefaultMessageBoxCaption, text, hasChoice: false, owner: owner));
        }

        private bool ShowDialog(string caption, string text, bool hasChoice, Window owner)
        {
            Check.NotEmpty(caption, nameof(caption));
            Check.NotEmpty(text, nameof(text));

            // Owner resolution: the call's owner first, then the constructor's, else none.
            if (owner == null)
            {
                owner = _owner;
            }

            var themedMessageBoxViewModel = new ThemedMessageBoxViewModel(title: caption, message: text, hasChoice: hasChoice);
            // Without an owner the box centres on the screen and gets a taskbar entry; with an
            // owner it centres on that window and stays off the taskbar.
            var themedMessageBox = new ThemedMessageBox(themedMessageBoxViewModel)
            {
                Owner = owner,
                WindowStartupLocation = owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner,
                ShowInTaskbar = owner == null
            };

            bool? dialogResult = themedMessageBox.ShowDialog();
            // A null result raises a plain Exception instead of being read as no.
            if (!dialogResult.HasValue)
            {
                throw new Exception("ThemedDialogService.ShowDialog returned a null result.");
            }

            return dialogResult.Value;
        }

        public bool TryGetFilePath(out string filePath, FileDialogOptions options = null)
        {
            var dialog = new OpenFileDialog();
            ConfigureDialog(dialog, options);

            // Unlike the message boxes, the file dialog is shown on the calling thread, with the
            // constructor's owner.
            bool? result = dialog.ShowDialog(_owner);
            if (result == true)
            {
                // The chosen path goes through
                // FileSystemUtils.TryMakePathRelativeToCurrentDirectory; on cancel, filePath is
                // null.
                filePath = FileSystemUtils.TryMakePathRelativeToCurrentDirectory(dialog.FileName);
                return true;
            }

            filePath = null;
            return false;
        }

        private void ConfigureDialog(OpenFileDialog dialog, FileDialogOptions options)
        {
            // Null options mean CheckExists is false and Filter is default(FileFilter); an unknown
            // filter value throws from GetFilterString.
            if (options == null)
            {
                options = new FileDialogOptions();
            }

            dialog.CheckFileExists = options.CheckExists;
            dialog.Filter = FileFilterStrings.GetFilterString(options.Filter);
        }
    }
}
