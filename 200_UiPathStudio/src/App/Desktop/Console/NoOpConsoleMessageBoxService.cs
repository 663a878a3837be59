using System;
using System.Windows;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.UserControls.CustomMessageBox;

namespace UiPath.Studio.App.Desktop.Console
{
    /// <summary>
    /// Message boxes where no window may open (an unattended run, the installer's hooks): nothing is
    /// shown, the message is traced, and a question gets no answer (null) unless the caller gave a
    /// default one.
    /// </summary>
    public class NoOpConsoleMessageBoxService : IMessageBoxService
    {
        public void ShowError(string message) => System.Diagnostics.Trace.TraceError(message);

        public bool? ShowQuestion(string message)
        {
            System.Diagnostics.Trace.TraceInformation(message);
            return null;
        }

        public IMessageBoxBuilder Error(string message) => new SilentBuilder(message);

        public IMessageBoxBuilder GetBuilder(string message, string caption) => new SilentBuilder(message);

        private sealed class SilentBuilder : IMessageBoxBuilder
        {
            private readonly string _message;
            private MessageBoxResult _defaultResult = MessageBoxResult.None;

            public SilentBuilder(string message)
            {
                _message = message;
            }

            public IMessageBoxBuilder WithButtonSet(MessageBoxButton buttons, MessageBoxButtonCaptions captions = null) => this;

            public IMessageBoxBuilder WithButtonSet(MessageBoxButton buttons, MessageBoxButtonCaptions captions, MessageBoxButtonImages images) => this;

            public IMessageBoxBuilder WithCopyToClipboardCommand() => this;

            public IMessageBoxBuilder WithDetails(string details) => this;

            public IMessageBoxBuilder WithException(Exception exception, string message = null) => this;

            public IMessageBoxBuilder WithImage(MessageBoxImage image) => this;

            public IMessageBoxBuilder WithOpenLogsCommand() => this;

            public IMessageBoxBuilder WithHeader(string header) => this;

            public IMessageBoxBuilder WithSubHeader(string subHeader) => this;

            public IMessageBoxBuilder WithUriHandler(MessageBoxUriHandler uriHandler) => this;

            public IMessageBoxBuilder WithUrisAsLinks() => this;

            public IMessageBoxBuilder WithDefaultResult(MessageBoxResult result)
            {
                _defaultResult = result;
                return this;
            }

            public IMessageBoxBuilder WithOwner(Window owner) => this;

            public IMessageBoxBuilder WithOwnerHandle(IntPtr owner) => this;

            public IMessageBoxBuilder WithCheckbox(string text, Action<bool?> onClosed, MessageBoxButtonsEnum? forButtons = null, bool isChecked = false) => this;

            public IMessageBoxBuilder WithReportCommand() => this;

            /// <summary>The default result the caller set is the answer: yes and OK count as true, no as false.</summary>
            public bool? Show()
            {
                System.Diagnostics.Trace.TraceInformation(_message);
                switch (_defaultResult)
                {
                    case MessageBoxResult.OK:
                    case MessageBoxResult.Yes:
                        return true;
                    case MessageBoxResult.No:
                        return false;
                    default:
                        return null;
                }
            }
        }
    }
}
