/*
 * Starts or attaches to Word through one reference-counting manager shared across the process, so
 * several callers can share one application. The public class is a lazy singleton that wraps each
 * application in a WordComRefCountWrapper pointing back to the same counter, whose disposal
 * releases a count. The nested class supplies the Word-specific steps the shared base class calls:
 * attaching, starting, deciding whether to quit, and finding the process and its window.
 */
using Microsoft.Office.Interop.Word;
using System;
using System.Diagnostics;
using System.Linq;
using UiPath.Shared;
using UiPath.Shared.Desktop;
using UiPath.Word.Utilities;
using ComApp = UiPath.Word.Windows.Utilities.ComApp;

namespace UiPath.Word.Windows.Utilities
{
    internal class WordRefCountInstanceManager : IWordInstanceManager
    {
        /// <summary>
        /// Lazy creates one instance for the process on first use of InstanceManager, even when
        /// several threads ask at once.
        /// </summary>
        private static readonly Lazy<IWordInstanceManager> _instance = new(() => new WordRefCountInstanceManager());
        public static IWordInstanceManager InstanceManager => _instance.Value;
        private readonly InternalComAppReferenceCountManager _comAppManager;

        public WordRefCountInstanceManager()
        {
            _comAppManager = new InternalComAppReferenceCountManager();
        }

        public WordComWrapper StartOrAttach(bool startVisible = true)
        {
            // The out value from the base manager is not needed here and is discarded.
            var application = _comAppManager.StartOrAttach(new ComApp.WordStartOptions{ Visible = startVisible }, out _);
            return new WordComRefCountWrapper(application, _comAppManager);
        }

        public WordComWrapper Attach()
        {
            var application = _comAppManager.Attach();
            return new WordComRefCountWrapper(application, _comAppManager);
        }

        public void ForceClose()
        {
            _comAppManager.Reset();
        }

        private sealed class InternalComAppReferenceCountManager : ComAppReferenceCountManager<Application, ComApp.WordStartOptions, object>
        {
            private const string WordProcess = "winword";

            public InternalComAppReferenceCountManager() : base(false)
            {
            }

            protected override bool QuitApplicationIfNecessary(Application app, object initialAppState)
            {
                // Never quits when there is no application or when the base class has set
                // _alreadyOpened.
                if (app == null || _alreadyOpened)
                {
                    return false;
                }

                var wasClosed = false;

                try
                {
                    // Word is quit only when it has no open documents, so documents still open
                    // keep it running.
                    using (app.Documents.DisposeWithReleaseComObject(out var documents))
                    {
                        if (documents.Count == 0)
                        {
                            // Set before Quit, so a Quit that throws still reports true after the
                            // error is traced.
                            wasClosed = true;
                            app.Quit();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.TraceError(ex.ToString());
                }

                return wasClosed;
            }

            protected override Application AttachToOpenApplication()
            {
                return WordAppHelpers.AttachToOpenWord();
            }

            protected override Application StartNewApplication(ComApp.WordStartOptions startOptions)
            {
                return WordAppHelpers.StartNewApplication(startOptions.Visible);
            }

            protected override object GetInitialState(Application app)
            {
                // Word keeps no start state; QuitApplicationIfNecessary ignores its
                // initialAppState.
                return null;
            }

            protected override int GetProcessIdFromWindowHwnd(int hwnd)
            {
                // With no window handle, this takes the first process named winword that the
                // system returns, or 0 when none is running.
                if (hwnd == 0)
                {
                    var process = System.Diagnostics.Process.GetProcessesByName(WordProcess).FirstOrDefault();
                    return process?.Id ?? 0;
                }

                // Otherwise Windows is asked which process owns the window.
                NativeMethods.GetWindowThreadProcessId(hwnd, out int pid);
                return pid;
            }

            protected override int TryGetHwnd(Application app)
            {
                try
                {
                    return app.ActiveWindow.Hwnd;
                }
                catch
                {
                    // If reading ActiveWindow throws, the main window handle of the first winword
                    // process is used instead, or 0 when no such process is found.
                    var process = System.Diagnostics.Process.GetProcessesByName(WordProcess).FirstOrDefault();
                    return process?.MainWindowHandle.ToInt32() ?? 0;
                }
            }
        }
    }
}
