using System;
using System.Activities;
using System.Activities.Statements;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Presentations.Activities.Constraints;
using UiPath.Presentations.Activities.Properties;
using UiPath.Shared.Activities;

namespace UiPath.Presentations.Activities
{
    /// <summary>
    /// Save a presentation <see cref="IPresentation"/> under new file name.
    /// This activity extends UiPath.Presentations.Activities.PowerPointApplicationScope functionality.
    /// </summary>
    public class SavePresentationFileAs : AsyncTaskCodeActivity
    {
        /// <summary>
        /// Gets or sets the input representing the current <see cref="IPresentation"/> instance.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.SavePresentationFileAs_PresentationDisplayName))]
        [LocalizedDescription(nameof(Resources.SavePresentationFileAs_PresentationDescription))]
        [RequiredArgument]
        [MetadataInfo(Key = "IsAutoFillTarget")]
        public InArgument<IPresentationQuickHandle> Presentation { get; set; }

        /// <summary>
        /// Gets or sets the input representing the type of source file.
        /// DefaultValue is PresentationSaveAsType.PowerPoint.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.SavePresentationFileAs_FileTypeDisplayName))]
        [LocalizedDescription(nameof(Resources.SavePresentationFileAs_FileTypeDescription))]
        [DefaultValue(PresentationSaveAsType.PowerPoint)]
        public PresentationSaveAsType SaveAsFileType { get; set; }

        /// <summary>
        /// Gets or sets the input representing the new file name the <see cref="IPresentation"/> instance will be saved under.
        /// A full name must be given, including the extension.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.SavePresentationFileAs_FilePathDisplayName))]
        [LocalizedDescription(nameof(Resources.SavePresentationFileAs_FilePathDescription))]
        [RequiredArgument]
        public InArgument<string> FilePath { get; set; }

        /// <summary>
        /// Gets or sets the input representing if the file should be replaced when it already exists.
        /// DefaultValue is true.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Options))]
        [LocalizedDisplayName(nameof(Resources.SavePresentationFileAs_ReplaceExistingDisplayName))]
        [LocalizedDescription(nameof(Resources.SavePresentationFileAs_ReplaceExistingDescription))]
        [DefaultValue(true)]
        public bool ReplaceExisting { get; set; } = true;

        /// <summary>
        /// Constructor.
        /// </summary>
        public SavePresentationFileAs() : this(new ConstraintsService())
        { }

        /// <summary>
        /// Internal constructor, used for testing.
        /// </summary>
        /// <param name="constraintsService"></param>
        internal SavePresentationFileAs(IConstraintsService constraintsService)
        {
            // The scope constraint comes from the injected service, so tests can supply their own;
            // by default it requires an enclosing PowerPointApplicationScope.
            Constraints.Add(constraintsService.GetPresentationScopeConstraint());
        }

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        /// <param name="metadata"></param>
        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Path characters are checked at design time, so an invalid literal path is reported
            // before the workflow runs.
            FilePath.AddPathValidationErrorIfNeeded(metadata.AddValidationError, Resources.InvalidCharactersInPath_Exception);
        }

        /// <summary>
        /// Performs the SaveAs action async.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="cancellationToken"></param>
        /// <returns>Output string.</returns>
        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // Resolving the handle opens the presentation on first use and throws if it was
            // already closed.
            IPresentation presentation = Presentation?.Get(context).AsInternal().GetPresentation();

            // The path is resolved to an absolute path before any check, so the existence test and
            // the save act on the same location.
            string filePath = FilePath.GetValidAbsolutePath(context,
                Resources.EmptyOrNullFilePathException,
                Resources.InvalidFilePathException,
                Resources.InvalidCharactersInPath_Exception,
                string.Empty);

            // Validation runs on the workflow thread, so a missing presentation or a refused
            // overwrite fails before any work is queued.
            CheckParams(presentation, filePath, SaveAsFileType, ReplaceExisting);

            // The save runs on a pool thread so the workflow is not blocked; the token only stops
            // the task if it has not started yet.
            await Task.Run(() => SaveAsInternal(presentation, filePath, SaveAsFileType, ReplaceExisting), cancellationToken);

            // Nothing is written back to the context once the save finishes.
            return (_) => { };
        }

        internal static void CheckParams(IPresentation presentation, string filePath, PresentationSaveAsType presentationSaveAsType, bool replaceExisting)
        {
            if (presentation == null)
            {
                throw new ArgumentNullException(nameof(presentation));
            }

            // The existence check must target the name that will actually be written, so the
            // type's extension is appended when missing; for example "report" with extension
            // "pptx" is checked as "report.pptx".
            string fileTypeExtension = presentationSaveAsType.GetExtension();
            // The comparison lowercases only the path, so it matches only when the extension
            // returned by GetExtension is lowercase.
            if (!filePath.ToLower().EndsWith("." + fileTypeExtension))
            {
                // This changes only the local copy, so SaveAs still receives the path without the
                // added extension.
                filePath = filePath + "." + fileTypeExtension;
            }
            
            // With ReplaceExisting set, an existing file is left for SaveAs to overwrite.
            if (System.IO.File.Exists(filePath) && !replaceExisting)
            {
                throw new ArgumentException(string.Format(Resources.SavePresentationFileAs_FileExistsException, filePath));
            }
        }

        internal static void SaveAsInternal(IPresentation presentation, string filePath, PresentationSaveAsType presentationSaveAsType, bool replaceExisting)
        {
            presentation.SaveAs(presentationSaveAsType, filePath, replaceExisting);
        }
    }
}
