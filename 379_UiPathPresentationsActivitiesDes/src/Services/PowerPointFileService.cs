/*
 * Opens a configured presentation in a visible PowerPoint window and brings it to the front. The
 * path is normalized first, and a missing local file is rejected before PowerPoint is started. The
 * document stays open after the handle is disposed.
 */
using System.IO;
using UiPath.Presentations.PresentationFile.Models;
using UiPath.Presentations.Extensions;
using UiPath.Presentations.Helpers;
using Resources = UiPath.Presentations.Activities.Design.Properties.UiPath_Presentations_Activities_Design;

namespace UiPath.Presentations.Activities.Design.Services
{
    internal class PowerPointFileService
    {
        public void OpenPowerPointFile(PresentationFile.SimplePresentationFileOptions fileOptions)
        {
            // Writes the normalized path back into the caller's options object, so later readers
            // of those options see the new path.
            fileOptions.FilePath = fileOptions.FilePath.GetUsablePath();
            // Only local PowerPoint paths are checked for existence. Other paths, such as URLs, go
            // straight to PowerPoint.
            if (fileOptions.FilePath.IsLocalPowerPointFile() && !File.Exists(fileOptions.FilePath))
            {
                throw new PowerPointException(string.Format(Resources.OpenPresentation_FileTemplate, fileOptions.FilePath));
            }

            var contextMachine = new PresentationApplicationFactory(new PresentationArguments
            {
                EditPassword = fileOptions.EditPassword,
                Password = fileOptions.Password,
                Path = fileOptions.FilePath,
                Visible = true
            }, new PowerPointDefaultComInstanceManager());

            // Disposing the handle below releases it but leaves the presentation open for the
            // user.
            contextMachine.Arguments.CloseDocumentOnDispose = false;

            using (var app = new PresentationQuickHandle(contextMachine))
            {
                app.OpenPresentation();
                app.BringToFront();
            }
        }
    }
}
