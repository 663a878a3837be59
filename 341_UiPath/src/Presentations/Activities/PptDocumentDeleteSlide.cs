/*
 * Activity that removes one slide from a presentation file. ExecuteAsync validates the one-based
 * slide number and converts it to zero-based. It resolves the file path from FilePath or, when
 * that is null, from PathResource. It then opens the document on a worker thread and passes the
 * index to DeleteSlideInternal, which forwards it to IPptOpenXmlDocument.DeleteSlide.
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
    public class PptDocumentDeleteSlide : AsyncTaskCodeActivity
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("DeleteSlide_PresentationDisplayName")]
        [LocalizedDescription("DeleteSlide_PresentationDescription")]
        [RequiredArgument]
        [OverloadGroup("File")]
        public InArgument<string> FilePath { get; set; }

        [LocalizedCategory("File")]
        [LocalizedDisplayName("File")]
        [OverloadGroup("PathResource")]
        [RequiredArgument]
        public InArgument<IResource> PathResource { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("DeleteSlide_DeletePositionDisplayName")]
        [LocalizedDescription("DeleteSlide_DeletePositionDescription")]
        [RequiredArgument]
        [MetadataInfo(Key = "RealType", Value = "SlideType")]
        public InArgument<int> SlideIndex { get; set; }

        /// <summary>
        /// Adds nothing beyond the base metadata registration.
        /// </summary>
        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            
        }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // The user enters a one-based position, so 1 becomes index 0 and 3 becomes 2. The
            // result is held as int? because DeleteSlide takes a nullable index.
            int? slideIndex = SlideIndex.GetPositiveIntegerOrThrow(context, UiPath_Presentations_Activities.DeleteSlide_SlideIndexGreaterThanZero) - 1;
            var presentation = FilePath.Get(context);
            var presentationResource = PathResource.Get(context);
            // A set FilePath wins. Otherwise the path comes from PathResource's local resource,
            // read after ResolveAsync has completed.
            if (presentation == null)
            {
                var localResource = presentationResource?.ToLocalResource();
                await localResource?.ResolveAsync(false, cancellationToken);
                presentation = localResource?.LocalPath;
            }
            await Task.Run(
            () =>
            {
                // The document is opened and disposed entirely on the worker thread, around the
                // single delete call.
                using (IPptOpenXmlDocument pptOpenXmlDocument = new PptOpenXmlDocument(presentation))
                {
                    DeleteSlideInternal(pptOpenXmlDocument, slideIndex);
                }
            },
                cancellationToken);

            return resumeContext => { };
        }

        /// <summary>
        /// Works on any IPptOpenXmlDocument without opening a file itself. It expects the
        /// zero-based index computed in ExecuteAsync.
        /// </summary>
        internal static void DeleteSlideInternal(IPptOpenXmlDocument presentation, int? slideIndex)
        {
            presentation.DeleteSlide(slideIndex);
        }
    }
}
