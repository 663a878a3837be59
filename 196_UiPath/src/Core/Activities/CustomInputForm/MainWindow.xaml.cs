/*
 * Shows the HTML form in a browser control, titled and sized from the command-line arguments, and
 * gives the page's script an HtmlInterop. A result from the page is written to standard output and
 * ends the process with code 0; a cancel from the page, or closing the window any other way, ends
 * it with code 1.
 */
using System;
using System.IO;
using System.Windows;

namespace UiPath.Core.Activities.CustomInputForm {
    public partial class MainWindow : Window {
        /// <summary>
        /// Set before each deliberate shutdown, because Shutdown closes the window and the Closed
        /// handler would otherwise call Shutdown again with Canceled.
        /// </summary>
        private bool _intentionalShutdown = false;

        public MainWindow() {
            InitializeComponent();
            // Unescaping turns encoded characters, such as %20 into a space, for display.
            Title = Uri.UnescapeDataString(CustomInputFormArguments.Current.HtmlPath);
            Width = CustomInputFormArguments.Current.Width;
            Height = CustomInputFormArguments.Current.Height;

            if(CustomInputFormArguments.Current.StartHidden) {
                ShowInTaskbar = false;
                Visibility = Visibility.Collapsed;
            }

            Loaded += MainWindow_Loaded;
            Closed += MainWindow_Closed;
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e) {
            var htmlInterop = new HtmlInterop();
            htmlInterop.Canceled += HtmlInterop_Canceled;
            htmlInterop.ResultSet += HtmlInterop_ResultSet;
            Uri uri = new Uri(CustomInputFormArguments.Current.HtmlPath);
            wbBrowser.Navigate(uri);
            wbBrowser.ObjectForScripting = htmlInterop;
        }

        private void MainWindow_Closed(object sender, EventArgs e) {
            // If the window was closed without pressing a button.
            if(_intentionalShutdown == false) {
                Application.Current.Shutdown((int)ExitCodes.Canceled);
            }
        }

        private void HtmlInterop_Canceled(object sender) {
            _intentionalShutdown = true;
            Application.Current.Shutdown((int)ExitCodes.Canceled);
        }

        private void HtmlInterop_ResultSet(object sender, string result) {
            // Disposing the writer flushes the line before Shutdown; the reading side must decode
            // UTF-16.
            using(StreamWriter standardOutput = new StreamWriter(Console.OpenStandardOutput(), System.Text.Encoding.Unicode)) {
                standardOutput.WriteLine(result);
            }
            _intentionalShutdown = true;
            Application.Current.Shutdown((int)ExitCodes.Success);
        }
    }
}
