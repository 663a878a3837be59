/*
 * Opens, tracks and closes the template manager's child windows and file dialogs, all owned by the
 * main window given to the constructor. Each of the add-template and select-templates windows is
 * held in a field from its creation until it closes, either through its Closed event or through
 * the matching Close method. The close and handle methods act on that field. Work that touches
 * these windows goes through the application dispatcher, so these methods can be called from a
 * background thread.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Win32;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.ViewModels;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Views;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Services
{
    internal class TemplateManagerWindowService
    {
        private readonly Window _mainWindow;
        private readonly IScrapeEngineFilter _scrapeEngineFilter;
        /// <summary>
        /// Set when the window is created and cleared when it closes, by its Closed handler or by
        /// CloseAddTemplateWindow.
        /// </summary>
        private AddTemplateWindow _addTemplateWindow;
        private SelectTemplatesToImportWindow _selectTemplatesToImportWindow;

        public TemplateManagerWindowService(Window mainWindow, IScrapeEngineFilter scrapeEngineFilter)
        {
            Check.NotNull(mainWindow, nameof(mainWindow));
            Check.NotNull(scrapeEngineFilter, nameof(scrapeEngineFilter));
            _mainWindow = mainWindow;
            _scrapeEngineFilter = scrapeEngineFilter;
        }

        public void ShowAddTemplateWindow(AddTemplateViewModel viewModel)
        {
            Check.NotNull(viewModel, nameof(viewModel));
            // Only one add-template window may exist at a time; the Closed handler below clears
            // the field so that a later call can open a new one.
            Check.Condition(_addTemplateWindow == null, "Window is already open");
            _addTemplateWindow = new AddTemplateWindow(_scrapeEngineFilter)
            {
                Owner = _mainWindow
            };
            _addTemplateWindow.Closed += (s, e) => _addTemplateWindow = null;
            _addTemplateWindow.DataContext = viewModel;
            // ShowDialog blocks the caller until the window closes, so by the time this method
            // returns the field has already been cleared.
            _addTemplateWindow.ShowDialog();
        }

        public void CloseAddTemplateWindow()
        {
            CloseWindow(_addTemplateWindow);
            _addTemplateWindow = null;
        }

        public IntPtr GetAddTemplateWindowHandle()
        {
            Check.NotNull(_addTemplateWindow, "Window is already closed");
            // The native handle is read on the dispatcher thread that owns the windows, so a
            // background caller gets it without touching the window across threads.
            return Application.Current.Dispatcher.Invoke(() => new WindowInteropHelper(_addTemplateWindow).Handle);
        }

        public IntPtr GetMainWindowHandle()
        {
            return Application.Current.Dispatcher.Invoke(() => new WindowInteropHelper(_mainWindow).Handle);
        }

        public void CloseTemplateManager()
        {
            this._mainWindow.Close();
        }

        public void ShowSelectTemplatesToImportWindow(SelectTemplatesToImportViewModel viewModel)
        {
            Check.NotNull(viewModel, nameof(viewModel));

            // Creation and ShowDialog both run inside a synchronous Invoke, so a background caller
            // stays blocked until the user closes the dialog.
            Application.Current.Dispatcher.Invoke(() =>
            {
                _selectTemplatesToImportWindow = new SelectTemplatesToImportWindow
                {
                    DataContext = viewModel,
                    Owner = _mainWindow,
                };
                _selectTemplatesToImportWindow.Closed += (s, e) => _selectTemplatesToImportWindow = null;
                _selectTemplatesToImportWindow.ShowDialog();
            });
        }

        public void CloseSelectTemplatesToImportWindow()
        {
            CloseWindow(_selectTemplatesToImportWindow);
            this._selectTemplatesToImportWindow = null;
        }

        public string ShowSaveFileDialog(string filter, string title)
        {
            var saveFileDialog = new SaveFileDialog
            {
                Filter = filter,
                Title = title
            };
            // The dialog result is ignored; the caller gets whatever FileName holds after the
            // dialog closes.
            saveFileDialog.ShowDialog();
            return saveFileDialog.FileName;
        }

        public string OpenSaveFileDialog(string filter, string title)
        {
            var openFileDialog = new OpenFileDialog
            {
                Filter = filter,
                Title = title
            };
            openFileDialog.ShowDialog();
            return openFileDialog.FileName;
        }

        private void CloseWindow(Window window)
        {
            Check.NotNull(window, "Window is already closed");
            // Window.Close has to run on the window's own dispatcher thread. It is called directly
            // when already on that thread, and otherwise marshalled there with a blocking Invoke.
            if (window.Dispatcher.CheckAccess())
            {
                window.Close();
            }
            else
            {
                window.Dispatcher.Invoke(() => window.Close());
            }
        }
    }
}
