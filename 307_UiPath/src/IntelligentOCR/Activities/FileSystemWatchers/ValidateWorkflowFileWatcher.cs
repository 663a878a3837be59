/*
 * Revalidates a workflow in the designer whenever files in a watched directory change.
 * StartWatching hooks the designer's Loaded and Unloaded events once: Loaded creates and starts a
 * FileSystemWatcher, and Unloaded stops and drops it. Every file event is marshalled to the given
 * dispatcher, where the designer's ValidationService validates the workflow, and errors are traced
 * rather than thrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using UiPath.TorvaVio.Utils;

namespace UiPath.IntelligentOCR.Activities.FileSystemWatchers
{
    internal class ValidateWorkflowFileWatcher : IDisposable
    {
        private readonly System.Activities.Presentation.ActivityDesigner _designer;
        private readonly Dispatcher _dispatcher;
        private readonly string _directoryPath;
        private readonly string _fileFilter;

        /// <summary>
        /// Set only between the designer's Loaded and Unloaded events; null otherwise.
        /// </summary>
        private FileSystemWatcher _watcher;
        private bool _isSetup;

        public ValidateWorkflowFileWatcher(System.Activities.Presentation.ActivityDesigner designer, Dispatcher dispatcher, string directoryPath, string fileFilter = null)
        {
            Check.NotNull(designer, nameof(designer));
            Check.NotNull(dispatcher, nameof(dispatcher));
            Check.NotEmpty(directoryPath, nameof(directoryPath));

            _designer = designer;
            _dispatcher = dispatcher;
            _directoryPath = directoryPath;
            _fileFilter = fileFilter;
        }

        public void StartWatching()
        {
            // Repeated calls would attach the Loaded and Unloaded handlers again, so only the
            // first call registers them.
            if (_isSetup)
            {
                return;
            }

            _isSetup = true;

            _designer.Loaded += (sender, eventArgs) =>
            {
                // A new watcher is built on each load, so reloading the designer after an unload
                // resumes watching.
                _watcher = new FileSystemWatcher(_directoryPath);
                _watcher.Changed += FileSystemChanged;
                _watcher.Deleted += FileSystemChanged;
                _watcher.Renamed += FileSystemChanged;
                _watcher.Created += FileSystemChanged;

                _watcher.Renamed += FileSystemChanged;

                _watcher.NotifyFilter = NotifyFilters.FileName
                                        | NotifyFilters.Attributes
                                        | NotifyFilters.Size
                                        | NotifyFilters.LastWrite
                                        | NotifyFilters.LastAccess
                                        | NotifyFilters.CreationTime
                                        | NotifyFilters.Security;

                // Without a filter the watcher keeps its default, which matches every file in the
                // directory.
                if (!string.IsNullOrEmpty(_fileFilter))
                {
                    _watcher.Filter = _fileFilter;
                }

                _watcher.EnableRaisingEvents = true;
            };

            _designer.Unloaded += (sender, eventArgs) =>
            {
                // Errors here, including an Unloaded that finds no watcher, are traced instead of
                // propagating out of the designer event.
                try
                {
                    _watcher.EnableRaisingEvents = false;
                    _watcher.Changed -= FileSystemChanged;
                    _watcher.Deleted -= FileSystemChanged;
                    _watcher.Renamed -= FileSystemChanged;
                    _watcher.Created -= FileSystemChanged;
                    _watcher.Renamed -= FileSystemChanged;
                    _watcher.Dispose();

                    _watcher = null;
                }
                catch (Exception e)
                {
                    Trace.TraceError(e.ToString());
                }
            };
        }

        private void FileSystemChanged(object sender, FileSystemEventArgs e)
        {
            try
            {
                // Watcher events arrive on a worker thread; Invoke runs the validation
                // synchronously on the dispatcher's thread and blocks the watcher thread until it
                // finishes.
                _dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action<object>(d =>
                    {
                        try
                        {
                            _designer.Context.Services.GetService<System.Activities.Presentation.Validation.ValidationService>().ValidateWorkflow();
                        }
                        catch (Exception exception)
                        {
                            Trace.TraceError(exception.ToString());
                        }
                    }), null);
            }
            catch (Exception exception)
            {
                Trace.TraceError(exception.ToString());
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposes a watcher that is still alive because Unloaded never ran.
                _watcher?.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
