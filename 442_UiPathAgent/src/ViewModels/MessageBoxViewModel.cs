/*
 * Backs a custom message box. It builds the button set from a MessageBoxButton value, marking
 * which button Enter and Escape trigger, and adds a copy-to-clipboard command when details are
 * present. Buttons and Commands are built once, in the constructor.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using UiPath.Agent.Properties;

namespace UiPath.Agent.ViewModels
{
    public class MessageBoxViewModel
    {
        private RelayCommand _closeCommand;
        private RelayCommand _copyToClipboardCommand;

        public MessageBoxViewModel(string message, string details, string title, MessageBoxButton buttons, MessageBoxImage image)
        {
            Message = message;
            Details = details;
            Title = title;
            Image = image;

            // Details must be assigned before this point, because CreateCommands reads it to
            // decide whether to offer copying.
            Buttons = CreateButtons(buttons);
            Commands = CreateCommands();
        }

        public string Message { get; }

        public string Details { get; }

        public string Title { get; }

        public MessageBoxImage Image { get; }

        public IEnumerable<MessageBoxButtonViewModel> Buttons { get; private set; }

        public IEnumerable<MessageBoxCommandViewModel> Commands { get; private set; }

        /// <summary>
        /// The command parameter is expected to be the dialog's Window. No message display is
        /// passed for errors.
        /// </summary>
        public RelayCommand CloseCommand => _closeCommand ?? (_closeCommand = new RelayCommand(null, param => (param as Window).Close()));

        /// <summary>
        /// Copies the message followed by the details on a new line.
        /// </summary>
        public RelayCommand CopyToClipboardCommand => _copyToClipboardCommand ?? (_copyToClipboardCommand = new RelayCommand(null, _ => Clipboard.SetText(Message + System.Environment.NewLine + Details)));

        private static IEnumerable<MessageBoxButtonViewModel> CreateButtons(MessageBoxButton buttons)
        {
            var list = new List<MessageBoxButtonViewModel>();

            // For OK alone, the OK button is both default and cancel, so Enter and Escape both
            // give OK. For OKCancel, Escape goes to the Cancel button added below.
            if (buttons == MessageBoxButton.OK || buttons == MessageBoxButton.OKCancel)
            {
                list.Add(new MessageBoxButtonViewModel(Resources.MessageBoxButton_OK, MessageBoxResult.OK, isDefault: true, isCancel: buttons == MessageBoxButton.OK));
            }

            if (buttons == MessageBoxButton.YesNo || buttons == MessageBoxButton.YesNoCancel)
            {
                list.Add(new MessageBoxButtonViewModel(Resources.MessageBoxButton_Yes, MessageBoxResult.Yes, isDefault: true, isCancel: false));
                // No acts as the cancel button only with YesNo. With YesNoCancel, the Cancel
                // button takes that role.
                list.Add(new MessageBoxButtonViewModel(Resources.MessageBoxButton_No, MessageBoxResult.No, isDefault: false, isCancel: buttons == MessageBoxButton.YesNo));
            }

            if (buttons == MessageBoxButton.YesNoCancel || buttons == MessageBoxButton.OKCancel)
            {
                list.Add(new MessageBoxButtonViewModel(Resources.MessageBoxButton_Cancel, MessageBoxResult.Cancel, isDefault: false, isCancel: true));
            }

            return list;
        }

        private IEnumerable<MessageBoxCommandViewModel> CreateCommands()
        {
            var list = new List<MessageBoxCommandViewModel>();

            // With no details, the list stays empty and no copy command is shown.
            if (!string.IsNullOrEmpty(Details))
            {
                list.Add(new MessageBoxCommandViewModel(Resources.MessageBox_CopyToClipboard, CopyToClipboardCommand));
            }

            return list;
        }
    }

    /// <summary>
    /// One dialog button: its caption, the result it returns, and whether Enter (IsDefault) or
    /// Escape (IsCancel) triggers it.
    /// </summary>
    public class MessageBoxButtonViewModel
    {
        public MessageBoxButtonViewModel(string caption, MessageBoxResult result, bool isDefault, bool isCancel)
        {
            Caption = caption;
            Result = result;
            IsDefault = isDefault;
            IsCancel = isCancel;
        }

        public string Caption { get; }

        public MessageBoxResult Result { get; }

        public bool IsDefault { get; }

        public bool IsCancel { get; }
    }

    /// <summary>
    /// Pairs a caption with a command for the extra actions shown in the dialog, such as copying
    /// its text.
    /// </summary>
    public class MessageBoxCommandViewModel
    {
        public MessageBoxCommandViewModel(string caption, ICommand command)
        {
            Caption = caption;
            Command = command;
        }

        public string Caption { get; }

        public ICommand Command { get; }
    }
}
