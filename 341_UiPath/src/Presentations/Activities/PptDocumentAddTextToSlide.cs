/*
 * Workflow activity that writes text into a named shape on one slide of a presentation file.
 * ExecuteAsync reads the arguments and takes the path from FilePath. When FilePath is null, it
 * resolves PathResource to a local resource and uses that path instead. The edit then runs on a
 * worker thread. AddTextToSlide opens the file as a PptOpenXmlDocument, finds the slide by
 * position and hands the shape name, text and clear flag to that slide, disposing the document
 * afterwards. AddTextToSlideInternal performs the same two steps on a document the caller has
 * already opened.
 */
using System;
using System.Activities;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using UiPath.Presentations.Activities.Properties;
using UiPath.Shared.Activities;
using UiPath.Shared.Activities.ConnectionService;
using UiPath.Shared.Activities.ConnectionService.Contracts;
using UiPath.Platform.ResourceHandling;



namespace UiPath.Presentations.Activities
{
    public class PptDocumentAddTextToSlide : AsyncTaskCodeActivity
    {
        /// <summary>
        /// FilePath and PathResource sit in different overload groups, so workflow validation
        /// treats them as alternative inputs: one of them is supplied, not both.
        /// </summary>
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("PptDocumentAddTextToSlide_PresentationDisplayName")]
        [LocalizedDescription("PptDocumentAddTextToSlide_PresentationDescription")]
        [OverloadGroup("File")]
        [RequiredArgument]
        public InArgument<string> FilePath { get; set; }

        [LocalizedCategory("File")]
        [LocalizedDisplayName("File")]
        [OverloadGroup("PathResource")]
        [RequiredArgument]
        public InArgument<IResource> PathResource { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("PptDocumentAddTextToSlide_SlideIndexDisplayName")]
        [LocalizedDescription("PptDocumentAddTextToSlide_SlideIndexDescription")]
        [RequiredArgument]
        [MetadataInfo(Key = "RealType", Value = "SlideType")]
        public InArgument<int> SlideIndex { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("PptDocumentAddTextToSlide_ShapeNameDisplayName")]
        [LocalizedDescription("PptDocumentAddTextToSlide_ShapeNameDescription")]
        [RequiredArgument]
        [MetadataInfo(Key = "RealType", Value = "TextSupportingShape")]
        [MetadataInfo(Key = "DependsOn", Value = nameof(SlideIndex), Type = "SlideType")]
        public InArgument<string> ShapeName { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("PptDocumentAddTextToSlide_TextDisplayName")]
        [LocalizedDescription("PptDocumentAddTextToSlide_TextDescription")]
        [RequiredArgument]
        public InArgument<string> Text { get; set; }

        [LocalizedCategory("Options")]
        [LocalizedDisplayName("Activity_PptDocumentAddTextToSlide_Property_ClearExistingText_Name")]
        [LocalizedDescription("Activity_PptDocumentAddTextToSlide_Property_ClearExistingText_Description")]
        public bool ClearExistingText { get; set; }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // Validated with the SlideIndexGreaterThanZero message and passed on unchanged.
            // DeleteSlide, by contrast, subtracts one from its index.
            var slideIndex = SlideIndex.GetPositiveIntegerOrThrow(context, UiPath_Presentations_Activities.InsertTextInPresentation_SlideIndexGreaterThanZero);
            var layoutName = context.GetValue(ShapeName);
            var text = context.GetValue(Text);
            var presentation = FilePath.Get(context);
            var presentationResource = PathResource.Get(context);
            // A set FilePath always wins. Otherwise the path is the LocalPath of PathResource's
            // local resource, read after ResolveAsync has completed.
            if (presentation == null)
            {
                var localResource = presentationResource?.ToLocalResource();
                await localResource?.ResolveAsync(false, cancellationToken);
                presentation = localResource?.LocalPath;
            }
            // The file work is synchronous, so it runs on the thread pool. The token only prevents
            // the task from starting; it does not interrupt an edit already in progress.
            await Task.Run(
                () => AddTextToSlide(presentation, slideIndex, text, layoutName, ClearExistingText),
                cancellationToken);

            // This activity has no outputs, so the resume callback does nothing.
            return resumeContext => { };
        }

        /// <summary>
        /// Owns the document: it opens it from the path and the using block disposes it after the
        /// shape text has been changed.
        /// </summary>
        public void AddTextToSlide(string templatePath, int slideIndex, string text, string shapeName, bool clearExisting)
        {
            using (var pptOpenXmlDocument = new PptOpenXmlDocument(templatePath))
            {
                // The check runs after the file is opened, so a negative index still opens the
                // file before throwing. Zero passes the check.
                if (slideIndex < 0)
                    throw new ArgumentException(UiPath_Presentations_Activities.InsertTextInPresentation_SlideIndexGreaterThanZero);

                // The position is used exactly as received from ExecuteAsync, with no conversion
                // between one-based and zero-based.
                var pptSlide = pptOpenXmlDocument.GetSlideByPosition(slideIndex);

                pptSlide.AddTextToShape(shapeName, text, clearExisting);
            }
        }

        /// <summary>
        /// Same steps as AddTextToSlide against a caller-supplied document, which the caller opens
        /// and disposes. Note that the parameter order here puts shapeName before text.
        /// </summary>
        internal static void AddTextToSlideInternal(IPptOpenXmlDocument pptOpenXmlDocument, int slideIndex, string shapeName, string text, bool clearExisting)
        {
            if (slideIndex < 0)
                throw new ArgumentException(UiPath_Presentations_Activities.InsertTextInPresentation_SlideIndexGreaterThanZero);

            var pptSlide = pptOpenXmlDocument.GetSlideByPosition(slideIndex);

            pptSlide.AddTextToShape(shapeName, text, clearExisting);
        }
    }
}
