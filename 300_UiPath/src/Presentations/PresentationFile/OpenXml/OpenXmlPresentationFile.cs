/*
 * Opens a presentation file read-only through the Open XML SDK and exposes its named items. The
 * constructor opens a stream, wraps it in a package and parses it into an OpenXmlPresentation. On
 * any failure it disposes whatever was opened and rethrows. Any non-blank password throws
 * ArgumentException before the file is touched.
 */
using DocumentFormat.OpenXml.Packaging;
using SysIo = System.IO;
using USystemProperties = UiPath.Presentations.Properties.UiPath_Presentations;
using UiPath.Presentations.PresentationFile.Models;
using UiPath.Presentations.PresentationFile.OpenXml.Models;

namespace UiPath.Presentations.PresentationFile.OpenXml
{
    internal static class PresentationExtensionMethods
    {
        /// <summary>
        /// Enumerable.Max throws InvalidOperationException on an empty sequence, so this fails for
        /// a presentation with no slides.
        /// </summary>
        public static int GetMaxSlideIndex(this OpenXmlPresentation presentation) =>
            presentation.Slides.Max(x => x.Index);
    }

    internal sealed class OpenXmlPresentationFile : IDesignTimePresentationFile
    {
        private readonly OpenXmlPresentation _presentation;
        private SysIo.FileStream? _fileStream;
        private PresentationDocument? _currentPresentationDocument;
        /// <summary>
        /// Each access creates a new wrapper over the same parsed presentation.
        /// </summary>
        public IPresentationNamedItems NamedItems => new OpenXmlPresentationNamedItems(_presentation);

        
        public string? FilePath { get; private set; }

        public OpenXmlPresentationFile(string filePath, string? password = null)
        {
            try
            {
                FilePath = filePath;
                OpenFileDirectly(filePath, password);
                _presentation = new OpenXmlPresentation(_currentPresentationDocument);
            }
            catch
            {
                // Both fields are nullable, so Dispose also cleans up a half-finished open before
                // the exception is rethrown.
                Dispose();
                throw;
            }
        }

        private void OpenFileDirectly(string presentationPath, string? password)
        {
            if (!string.IsNullOrWhiteSpace(password))
            {
                throw new ArgumentException(string.Format(USystemProperties.SimplePresentation_PresentationDoesNotNeedPassword,presentationPath));
            }

            // FileShare.ReadWrite lets the file be read even while another process has it open for
            // writing.
            _fileStream = new SysIo.FileStream(presentationPath, SysIo.FileMode.Open, SysIo.FileAccess.Read, SysIo.FileShare.ReadWrite);
            // The false argument opens the package as not editable, matching the read-only stream.
            _currentPresentationDocument = PresentationDocument.Open(_fileStream, false);
        }


        public void Dispose()
        {
            _fileStream?.Close();
            _currentPresentationDocument?.Dispose();
        } 
    }
}
