/*
 * Hands out PowerPoint application wrappers that share one reference-count manager, so disposing a
 * wrapper calls Release on that shared manager. A lazily created single instance is exposed
 * through InstanceManager, although the constructor stays public. The nested manager supplies the
 * PowerPoint-specific steps the generic base calls: starting, attaching, mapping a window handle
 * to a process and deciding whether to quit.
 */
using System;
using System.Diagnostics;
using UiPath.Shared;
using UiPath.Shared.Desktop;
using Pptx = Microsoft.Office.Interop.PowerPoint;
using UiPath.Presentations.Windows.Models;

namespace UiPath.Presentations.Helpers
{
    /// <summary>
    /// Keeps track how many calls have been made to PowerPoint application and closes/quits only when the latest of them is done.
    /// </summary>
    internal sealed class PowerPointRefCountInstanceManager : IPowerPointInstanceManager
    {
        private readonly InternalComAppReferenceCountManager _comAppManager;

        private static readonly Lazy<IPowerPointInstanceManager> _instance = new(() => new PowerPointRefCountInstanceManager());
        public static IPowerPointInstanceManager InstanceManager => _instance.Value;

        public PowerPointRefCountInstanceManager()
        {
            _comAppManager = new InternalComAppReferenceCountManager();
        }

        /// <summary>
        /// Starts or attaches the PowerPoint application based on its running state.
        /// Keeps track of how many calls have been made to this method.
        /// </summary>
        public PptComWrapper StartOrAttach(bool startVisible)
        {
            // The out value from the base StartOrAttach is discarded. The wrapper gets the same
            // _comAppManager, so its dispose releases through the shared count.
            var wrapper = new PptComRefCountWrapper(_comAppManager.StartOrAttach(new PptStartOptions { Visible = startVisible }, out _), _comAppManager);
            return wrapper;
        }

        public PptComWrapper Attach()
        {
            return new PptComRefCountWrapper(_comAppManager.Attach(), _comAppManager);
        }

        public void ForceClose()
        {
            // Calls the shared manager's Reset instead of releasing a single wrapper.
            _comAppManager.Reset();
        }

        private sealed class InternalComAppReferenceCountManager : ComAppReferenceCountManager<Pptx.Application, PptStartOptions, object>
        {
            public InternalComAppReferenceCountManager() : base(false)
            {
            }

            protected override bool QuitApplicationIfNecessary(Pptx.Application app, object initialAppState)
            {
                // Returns false without quitting when there is no application or the inherited
                // _alreadyOpened flag is set.
                if (app is null || _alreadyOpened)
                {
                    return false;
                }

                var wasQuit = false;
                try
                {
                    using (app.Presentations.DisposeWithReleaseComObject(out var presentations))
                    {
                        // Quits only when no presentations are open, so open documents keep the
                        // application running. Because wasQuit is set before Quit, a Quit that
                        // throws still reports true.
                        if (presentations.Count == 0)
                        {
                            wasQuit = true;
                            app.Quit();
                        }
                    }
                }
                catch (Exception e)
                {
                    // Errors while counting presentations or quitting are traced, not rethrown.
                    Trace.TraceError(e.ToString());
                }

                return wasQuit;
            }

            protected override Pptx.Application AttachToOpenApplication()
            {
                return PowerPointHelpers.AttachToOpenPowerPoint();
            }

            protected override Pptx.Application StartNewApplication(PptStartOptions startOptions)
            {
                return PowerPointHelpers.StartNewApplication(startOptions.Visible);
            }
            protected override object GetInitialState(Pptx.Application app)
            {
                // No initial state is captured, and QuitApplicationIfNecessary does not read it.
                return null;
            }

            protected override int GetProcessIdFromWindowHwnd(int hwnd)
            {
                // The returned thread id is discarded, since only the out process id is needed.
                _ = NativeMethods.GetWindowThreadProcessId(new IntPtr(hwnd), out var pid);
                return pid;
            }

            protected override int TryGetHwnd(Pptx.Application app)
            {
                return app.HWND;
            }
        }
    }
}
