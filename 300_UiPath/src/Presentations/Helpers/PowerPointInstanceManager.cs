/*
 * Keeps one process-wide PowerPoint COM Application that callers share through a
 * reference-counting base class. The public methods only delegate to a private subclass, which
 * supplies the PowerPoint-specific parts: attaching to a running instance, starting a new one,
 * mapping a window handle to a process id, and deciding when quitting is allowed.
 */
using Microsoft.Office.Interop.PowerPoint;
using System;
using System.Diagnostics;
using UiPath.Shared;

namespace UiPath.Presentations.Helpers
{
    internal sealed class PowerPointInstanceManager : IPowerPointInstanceManager
    {
        /// <summary>
        /// Lazy builds the single manager the first time InstanceManager is read and, by default,
        /// does so in a thread-safe way.
        /// </summary>
        private static readonly Lazy<IPowerPointInstanceManager> _instance = new Lazy<IPowerPointInstanceManager>(() => new PowerPointInstanceManager());

        private readonly InternalComAppReferenceCountManager _comAppManager;

        public static IPowerPointInstanceManager InstanceManager => _instance.Value;

        public PowerPointInstanceManager()
        {
            _comAppManager = new InternalComAppReferenceCountManager();
        }

        public Application StartOrAttach()
        {
            return _comAppManager.StartOrAttach(null, out var _);
        }

        public Application Attach()
        {
            return _comAppManager.Attach();
        }

        public void Release()
        {
            _comAppManager.Release(500);
        }

        public void ForceClose()
        {
            _comAppManager.Reset();
        }

        private class InternalComAppReferenceCountManager : ComAppReferenceCountManager<Application, object, object>
        {
            protected override bool QuitApplicationIfNecessary(Application app, object initialAppState)
            {
                // Returns false without quitting when there is no application or the base class
                // has flagged it as already opened.
                if (app == null || _alreadyOpened)
                {
                    return false;
                }

                bool appWasQuit = false;
                try
                {
                    // The Presentations collection is wrapped so its COM reference is released
                    // when the block ends, and PowerPoint is quit only when no presentation is
                    // open.
                    using (app.Presentations.DisposeWithReleaseComObject(out Presentations presentations))
                    {
                        if (presentations.Count == 0)
                        {
                            // Set before Quit, so if Quit throws, the error is traced and the
                            // method still returns true.
                            appWasQuit = true;
                            app.Quit();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.TraceError(ex.ToString());
                }
                return appWasQuit;
            }

            protected override Application AttachToOpenApplication()
            {
                return PowerPointHelpers.AttachToOpenPowerPoint();
            }

            protected override Application StartNewApplication(object startOptions)
            {
                return PowerPointHelpers.StartNewApplication();
            }

            protected override object GetInitialState(Application app)
            {
                return null;
            }

            protected override int GetProcessIdFromWindowHwnd(int hwnd)
            {
                // The Win32 call fills pid with the id of the process that owns the window.
                NativeMethods.GetWindowThreadProcessId(new IntPtr(hwnd), out int pid);
                return pid;
            }

            protected override int TryGetHwnd(Application app) => app.HWND;
        }
    }
}
