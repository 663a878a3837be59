/*
 * Sends each trace message to an injected log writer and also appends it, with a newline, to a WPF
 * text box that scrolls so the newest line stays visible.
 */
using System;
using System.Windows.Controls;
using UiPath.Integration.OfficeExtensions.Utils;

namespace UiPath.Integration.OfficeExtensions.OfficeRepair
{
    internal class ConsoleLogger : IConsoleLogger
    {
        private readonly TextBox _consoleTextBox;
        private readonly ILogWriter _logWriter;

        internal ConsoleLogger(TextBox consoleTextBox, ILogWriter logWriter)
        {
            _consoleTextBox = consoleTextBox;
            _logWriter = logWriter;
        }

        public void Trace(string message)
        {
            // Runs on the text box's dispatcher thread, so callers on any thread can trace without
            // touching the control directly.
            _consoleTextBox.Dispatcher.Invoke(() =>
            {
                _logWriter.Trace(message);
                _consoleTextBox.Text += message + Environment.NewLine;
                _consoleTextBox.ScrollToEnd();
            });
        }
    }
}
