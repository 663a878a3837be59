/*
 * Opens presentations for coded workflows in two ways. UsePresentationDocument normalizes slashes
 * in a path and wraps a new Open XML document in a disposable handle. Every
 * UsePowerPointPresentation overload ends in the options overload, which makes the path absolute
 * and hands the options, plus fixed template, theme, instance-management and visibility values, to
 * InitializeQuickHandle. That helper builds the arguments, creates a factory over a shared
 * reference-counted instance manager, opens the presentation and returns it.
 */
using UiPath.Presentations;
using UiPath.Presentations.Activities.API.Models;
using UiPath.Presentations.Activities.Properties;
using UiPath.Presentations.Helpers;
using UiPath.Robot.Activities.Api;
using UiPath.Shared.Activities;

namespace UiPath.Presentations.Activities.API
{
    internal class PresentationsService : IPresentationsService
    {
        private IExecutorRuntime _executorRuntime;
        public PresentationsService(IExecutorRuntime executorRuntime)
        {
            _executorRuntime = executorRuntime;
        }
        public IPresentationDocumentHandle UsePresentationDocument(string path)
        {
            if (!string.IsNullOrWhiteSpace(path))
            {
                // Backslashes become forward slashes and doubled slashes after a leading network
                // share prefix collapse once, so "C:\\a\\b.pptx" gives "C:/a/b.pptx". A null or
                // blank path skips this and goes to the document unchanged.
                path = path.Replace('\\', '/');
                // The "//" prefix is set aside so the collapse below keeps a UNC start:
                // "//server//share" gives prefix "//" and rest "server/share".
                var sharePrefix = path.StartsWith("//") ? "//" : string.Empty;
                path = sharePrefix + path.Substring(sharePrefix.Length).Replace("//", "/");
            }
            return new PresentationDocumentHandle(new PptOpenXmlDocument(path));
        }

        public IPresentation UsePowerPointPresentation(UseOptions options)
        {
            // The message is formatted with the method name, so an empty-path error names
            // UsePowerPointPresentation.
            var presentationPathEmptyException = string.Format(UiPath_Presentations_Activities.PresentationPathPathEmptyException, nameof(UsePowerPointPresentation));
            // The three resource messages cover an empty path, a missing folder and invalid
            // characters; the result is an absolute path.
            var path = PathExtensions.GetValidAbsolutePath(options.Path, presentationPathEmptyException, UiPath_Presentations_Activities.FolderDoesNotExist, UiPath_Presentations_Activities.InvalidCharactersInPath_Exception, string.Empty, false);
            var password = options.Password;
            var editPassword = options.EditPassword;
            var createIfNotExist = options.CreateIfNotExist;
            var readOnly = options.ReadOnly;
            var autoSave = options.AutoSave;
            var labelOperation = options.SensitivityOperation;
            var labelObject = options.SensitivityLabel;
            // The template path is null, theme file and external instance management are off, and
            // visible is true; the label is cast to its interface.
            return InitializeQuickHandle(new PresentationQuickHandle(), path, password, editPassword, (string) null, createIfNotExist, readOnly, false, false, true, autoSave, labelOperation, (IPptLabelObject) labelObject);
        }
        /// <summary>
        /// This is the same as passing options with only Path set, since CreateIfNotExist and
        /// AutoSave already default to true.
        /// </summary>
        public IPresentation UsePowerPointPresentation(string path)
            => UsePowerPointPresentation(new UseOptions { Path = path, CreateIfNotExist = true, AutoSave = true});

        /// <summary>
        /// saveChanges maps to AutoSave; the passwords, read-only and sensitivity settings keep
        /// their UseOptions defaults.
        /// </summary>
        public IPresentation UsePowerPointPresentation(string path, bool saveChanges, bool createIfNotExist)
            => UsePowerPointPresentation(new UseOptions { Path = path, AutoSave = saveChanges, CreateIfNotExist = createIfNotExist });

        private static IPresentation InitializeQuickHandle(
          PresentationQuickHandle presentationQuickHandle,
          string path,
          string password,
          string editPassword,
          string templatePath,
          bool createIfNotExist,
          bool readOnly,
          bool useThemeFile,
          bool useExternalInstanceManagement,
          bool visible,
          bool autoSave,
          PptLabelOperation labelOperation,
          IPptLabelObject labelObject)
        {
            var presentationArguments = new PresentationArguments()
            {
                Path = path,
                Password = password,
                Visible = visible,
                AutoSave = autoSave,
                CreateIfNotExists = createIfNotExist,
                SlideMasterTemplatePath = templatePath,
                UseThemeFile = useThemeFile,
                EditPassword = editPassword,
                ReadOnly = readOnly,
                UseExternalInstanceManagement = useExternalInstanceManagement,
                SensitivityOperation = labelOperation,
                SensitivityLabel = labelObject
            };
            // Every handle created here goes through the single
            // PowerPointRefCountInstanceManager.InstanceManager.
            presentationQuickHandle.InitializePresentation((IPresentationFactory)new PresentationApplicationFactory(presentationArguments, PowerPointRefCountInstanceManager.InstanceManager));
            // InitializePresentation runs first so the handle has its factory before it opens.
            presentationQuickHandle.OpenPresentation();
            // The caller gets the inner presentation through the internal view, not the quick
            // handle.
            return presentationQuickHandle.AsInternal().GetPresentation();
        }
    }
}
