/*
 * Saves a presentation to disk as a PDF. ExecuteAsync resolves the presentation handle and turns
 * PdfPath into an absolute path. CheckDestination then makes sure the path ends with the PDF
 * extension and applies the ReplaceExisting rule. The file is written on a thread-pool task
 * through SaveAsPdfInternal. CacheMetadata adds a design-time error for a path with invalid
 * characters.
 */
using System;
using System.Activities;
using System.Activities.Validation;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Presentations.Activities.Constraints;
using UiPath.Presentations.Activities.Properties;
using UiPath.Shared.Activities;
using Resources = UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities;

namespace UiPath.Presentations.Activities
{
    /// <summary>
    /// Activity used to save presentation to disk as Pdf
    /// </summary>
    public class SavePresentationAsPdf : AsyncTaskCodeActivity
    {
        /// <summary>
        /// Presentation which will be saved
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.SavePresentationAsPdf_PresentationDisplayName))]
        [LocalizedDescription(nameof(Resources.SavePresentationAsPdf_PresentationDescription))]
        [RequiredArgument]
        [MetadataInfo(Key = MetadataKeys.IsAutoFillTarget)]
        public InArgument<IPresentationQuickHandle> Presentation { get; set; }

        /// <summary>
        /// Location where presentation will be saved on the disk + file name + pdf extension
        /// </summary>
        [LocalizedCategory(nameof(Resources.File))]
        [LocalizedDisplayName(nameof(Resources.SavePresentationAsPdf_PresentationPathDisplayName))]
        [LocalizedDescription(nameof(Resources.SavePresentationAsPdf_PresentationPathDescription))]
        [RequiredArgument]
        public InArgument<string> PdfPath { get; set; }

        /// <summary>
        /// If true, when a file with the same name already exists in this location, it will be replaced. If false it will not do anything
        /// </summary>
        [LocalizedCategory(nameof(Resources.Options))]
        [LocalizedDisplayName(nameof(Resources.SavePresentationAsPdf_ReplaceExistingDisplayName))]
        [LocalizedDescription(nameof(Resources.SavePresentationAsPdf_ReplaceExistingDescription))]
        [DefaultValue(true)]
        public bool ReplaceExisting { get; set; } = true;

        /// <summary>
        /// The default contructor of the class
        /// </summary>
       public SavePresentationAsPdf() : this(new ConstraintsService())
       {
       }

        /// <summary>
        /// The public constructor passes a new ConstraintsService; this overload lets a different
        /// service supply the presentation-scope constraint.
        /// </summary>
        internal SavePresentationAsPdf(IConstraintsService constraintsService)
        {
            // constraints
            Constraints.Add(constraintsService.GetPresentationScopeConstraint());
        }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Reports invalid path characters at design time, using the same message the runtime
            // path check receives.
            PdfPath.AddPathValidationErrorIfNeeded(metadata.AddValidationError, Resources.InvalidCharactersInPath_Exception);
        }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            var presentation = Presentation.Get(context).AsInternal().GetPresentation();
            // Resolves PdfPath to an absolute path before any extension handling, so
            // CheckDestination works on the full path.
            var destination = PdfPath.GetValidAbsolutePath(
                context,
                Resources.SavePresentationAsPdf_PdfPathCannotBeEmpty,
                Resources.FolderDoesNotExist,
                Resources.InvalidCharactersInPath_Exception,
                string.Empty,
                false);
            // Runs before the save task starts, so an existing file with ReplaceExisting false
            // raises an error and nothing is written.
            destination = CheckDestination(destination, ReplaceExisting);

            // The cancellation token only stops the task if it is cancelled before the task
            // starts; it does not interrupt a save already in progress.
            await Task.Run(() =>
            {
                SaveAsPdfInternal(presentation, destination);
            }, cancellationToken);

            // Returns a no-op completion callback, since this activity has no output argument to
            // set.
            return _ => { };
        }

        /// <summary>
        /// Example: for "deck.pptx" the extension differs, so PdfExtension is appended after
        /// ".pptx" rather than replacing it. A name whose extension already matches PdfExtension,
        /// in any letter case, is returned unchanged.
        /// </summary>
        internal static string CheckDestination(string destination, bool replaceExisting)
        {
            var fileInfo = new FileInfo(destination);

            // FileInfo.Extension includes the leading dot and is empty when the file name has no
            // extension.
            if (string.IsNullOrEmpty(fileInfo.Extension) || !string.Equals(fileInfo.Extension, PowerPointConstants.PdfExtension, StringComparison.InvariantCultureIgnoreCase))
            {
                destination += PowerPointConstants.PdfExtension;
            }

            // The existence check runs on the final name, after the extension is appended. When
            // replaceExisting is true, no check is made and the save goes ahead.
            if (File.Exists(destination) && !replaceExisting)
            {
                throw new ArgumentException(string.Format(Resources.SavePresentationFileAs_FileExistsException, destination));
            }

            return destination;
        }

        /// <summary>
        /// Takes an already resolved presentation and destination, so it needs no activity context.
        /// </summary>
        internal static void SaveAsPdfInternal(IPresentation presentation, string destination)
        {
            presentation.SaveAsPdf(destination);
        }
    }
}
