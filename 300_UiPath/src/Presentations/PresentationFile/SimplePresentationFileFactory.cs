/*
 * Opens a presentation for design time after validating its path. It tries, in order, a copy
 * already open in PowerPoint, then the Open XML reader, and finally opening it through interop.
 * The path is the template path when the template options are valid, otherwise the file path.
 * Local PowerPoint paths must exist, be non-empty and carry a supported extension; other paths
 * skip those checks.
 */
using System.Diagnostics;

using UiPath.Presentations.Extensions;
using UiPath.Presentations.PresentationFile.Interop;
using UiPath.Presentations.PresentationFile.OpenXml;
using UiPath.Presentations.Properties;

namespace UiPath.Presentations.PresentationFile
{
    internal static class SimplePresentationFileFactory
    {
        /// <summary>
        /// Compared case-insensitively, so ".PPTX" is also accepted.
        /// </summary>
        private static readonly string[] SupportedExtensions =
        {
            ".pptx",
            ".pptm",
            ".ppt"
        };


        public static Models.IDesignTimePresentationFile Create(SimplePresentationFileOptions options,
            IDesignTimeProcessManager processManager)
        {
            
            var presentationPath = GetPathToUse(options);

            // Validation uses the path as given; only the later open uses GetUsablePath.
            ValidateIfLocalPath(presentationPath);

            return GetSimplePresentationFile(presentationPath.GetUsablePath(), options.Password, processManager);
        }

        private static string GetPathToUse(SimplePresentationFileOptions options)
        {
            if (options.HaveValidTemplateOptions())
            {
                return options.TemplatePath!; // we already checked the options for us, so this should be fine
            }
            // FilePath may still be null here; ValidateIfLocalPath turns null or empty into
            // ArgumentNullException.
            return options.FilePath!;
        }

        private static void ValidateIfLocalPath(string presentationPath)
        {
            if (string.IsNullOrEmpty(presentationPath))
            {
                throw new ArgumentNullException("FilePath");
            }

            if (presentationPath.IsLocalPowerPointFile())
            {
                if (!presentationPath.PointsToExistingLocalFile())
                {
                    throw new PowerPointException(string.Format(Resources.OpenPresetationFile_PathDoesNotExist,presentationPath));
                }

                var fileInfo = new FileInfo(presentationPath);
                // A zero-byte file is rejected before any reader tries to parse it.
                if (fileInfo.Length <= 0)
                {
                    throw new ArgumentException(string.Format(Resources.SimplePresentation_PresentationHasZeroKb, presentationPath));
                }

                if (!IsFileTypeSupported(presentationPath))
                {
                    throw new NotSupportedException(Resources.AutocompleNotSupportedForThisFileType);
                }
            }
        }

        private static bool IsFileTypeSupported(string filePath)
        {
            var extension = Path.GetExtension(filePath);

            return SupportedExtensions.Any(e => e.Equals(extension, StringComparison.OrdinalIgnoreCase));
        }

        private static Models.IDesignTimePresentationFile GetSimplePresentationFile(string path, string password, IDesignTimeProcessManager processManager)
        {
            var alreadyOpenedPresentation = processManager.GetIfPresentationOpen(path);
            if (alreadyOpenedPresentation is not null)
            {
                // The interop wrappers differ only in the last flag: false here for a presentation
                // found already open, true below for one this factory opened.
                return new InteropPresentationFile(path, alreadyOpenedPresentation, false);
            }

            try
            {
                // Any exception from the Open XML path, including the password rejection, falls
                // through to interop.
                return new OpenXmlPresentationFile(path, password);
            }
            catch
            {
                Trace.TraceError("Failed to open the file via openXml, trying as interop");
                // If OpenPresentation itself throws, that exception propagates to the caller; the
                // password is not passed along.
                return new InteropPresentationFile(path, processManager.OpenPresentation(path), true);
            }
        }
    }
}
