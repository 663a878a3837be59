/*
 * Wraps an open PowerPoint presentation obtained through COM interop and exposes its file path
 * plus a named-item lister built over the same presentation object. Dispose closes the
 * presentation and quits its application only when shouldClose is true, and always releases and
 * clears the presentation reference in its finally block.
 */
using Microsoft.Office.Interop.PowerPoint;

using UiPath.Presentations.Helpers;
using UiPath.Presentations.PresentationFile.Models;

namespace UiPath.Presentations.PresentationFile.Interop
{
    internal sealed class InteropPresentationFile : IDesignTimePresentationFile
    {
        private Presentation _presentation;
        private readonly bool _shouldClose;

        public IPresentationNamedItems NamedItems { get; }
        public string FilePath { get; private set; }

        public InteropPresentationFile(string filePath, Presentation presentation, bool shouldClose = true)
        {
            _presentation = presentation;
            _shouldClose = shouldClose;
            FilePath = filePath;
            // NamedItems holds the same presentation object, so it depends on that object staying
            // alive and is not usable once Dispose has released it.
            NamedItems = new InteropPresentationNamedItems(presentation);
        }

        public void Dispose()
        {
            try
            {
                // With shouldClose false the presentation stays open in PowerPoint, but the
                // finally block still drops this wrapper's COM reference.
                if (!_shouldClose)
                {
                    return;
                }

                // Close must run before Quit, and the application object is held in its own using
                // scope so it is released once both calls finish.
                using (_presentation.Application.DisposeWithReleaseComObject(out var presentationApplication))
                {
                    _presentation.Close();
                    presentationApplication.Quit();
                }
            }
            finally
            {
                // Runs on the early return and when Close or Quit throws, so the presentation
                // reference is released on every path.
                MarshalHelpers.ReleaseAndClearComObject(ref _presentation);
            }
        }
    }
}
