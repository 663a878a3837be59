/*
 * Finds or opens a PowerPoint presentation through COM interop, using one shared instance whose
 * lock serializes both methods. GetIfPresentationOpen attaches to a running PowerPoint, walks its
 * open presentations and returns the one whose full name matches the requested path. It releases
 * each non-matching COM object along the way. OpenPresentation attaches to PowerPoint, or starts
 * it when attaching fails, and opens the file there.
 */
using UiPath.Presentations.Extensions;
using UiPath.Presentations.PresentationFile.Models;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using UiPath.Presentations.Helpers;
using UiPath.Shared;
using static System.SystemExtensions;

namespace UiPath.Presentations.PresentationFile
{
    internal class DesignTimeProcessManager : IDesignTimeProcessManager
    {
        private DesignTimeProcessManager()
        {
        }

        /// <summary>
        /// The constructor is private, so this property holds the only instance and every caller
        /// shares the same lock.
        /// </summary>
        internal static DesignTimeProcessManager Instance { get; } = new DesignTimeProcessManager();

        /// <summary>
        /// Shared by both methods, so attaching, scanning and opening never interleave across
        /// threads.
        /// </summary>
        private readonly object _lockObject = new();

        public PowerPoint.Presentation? GetIfPresentationOpen(string filePath)
        {
            var pathToCheck = filePath.GetUsablePath();
            lock (_lockObject)
            {
                try
                {
                    PowerPoint.Presentations? presentations = null;
                    // These using declarations release the application and collection COM
                    // references when the method exits; the returned presentation is not released
                    // here, so the caller takes it over.
                    using var _ = DisposeWithReleaseComObject(PowerPointHelpers.AttachToOpenPowerPoint(), out var powerPointApp);
                    using var __ = powerPointApp?.Presentations.DisposeWithReleaseComObject(out presentations);

                    if (presentations == null)
                    {
                        return null;
                    }

                    // COM collections are 1-based, so the loop runs from 1 to Count inclusive.
                    for (var i = 1; i <= presentations.Count; i++)
                    {

                        var presentation = presentations[i];
                        if (pathToCheck.ArePathsTheSame(presentation.FullName))
                        {
                            return presentation;
                        }

                        MarshalHelpers.ReleaseAndClearComObject(ref presentation);
                    }

                    return null;
                }
                catch
                {
                    // Any failure, such as no running PowerPoint to attach to, is reported as
                    // null, the same as "not open".
                    return null;
                }
            }
        }

        public PowerPoint.Presentation OpenPresentation(string filePath)
        {
            lock (_lockObject)
            {
                PowerPoint.Application powerPointApp;

                try
                {
                    powerPointApp = PowerPointHelpers.AttachToOpenPowerPoint();
                }
                catch
                {
                    // Attaching throws when no instance is available; a new application is started
                    // instead.
                    powerPointApp = PowerPointHelpers.StartNewApplication(false);
                }

                using var _ = powerPointApp.Presentations.DisposeWithReleaseComObject(out var presentations);

                // Presentations.Open takes ReadOnly, Untitled and WithWindow, so the file opens
                // read-only, keeps its name and gets no window.
                return presentations.Open(filePath.GetUsablePath(), Microsoft.Office.Core.MsoTriState.msoTrue,
                    Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoFalse);
            }
        }
    }
}
