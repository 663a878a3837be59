/*
 * Parent activity that applies a list of formatting changes to one shape on one slide. Child
 * PptDocumentFormatSlideContentModification activities add modification models to the shared
 * descriptor. ExecuteDoWork receives that descriptor, validates the presentation path, slide
 * number and shape name, and opens the file. FormatSlideContentInternal then applies each model in
 * list order and saves after each one.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Metadata;
using System.ComponentModel;

using UiPath.Shared.Activities;
using UiPath.Presentations.Activities.Properties;
using UiPath.Shared.Activities.ConnectionService;
using UiPath.Shared.Activities.ConnectionService.Contracts;

namespace UiPath.Presentations.Activities
{
    /// <summary>
    /// Places this activity under the Development toolbox filter.
    /// </summary>
    [ToolboxItemFilter(Constants.DevelopmentFilter)]
    public class PptDocumentFormatSlideContent : BaseParentActivityWithDescriptor<PptDocumentFormatSlideContentModification, PptDocumentFormatSlideContentDescriptor>
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("FormatSlideContent_PresentationName")]
        [LocalizedDescription("FormatSlideContent_PresentationNameDescription")]
        [RequiredArgument]
        public InArgument<string> Presentation { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("FormatSlideContent_SlideIndexDisplayName")]
        [LocalizedDescription("FormatSlideContent_SlideIndexDescription")]
        [RequiredArgument]
        [MetadataInfo(Key = "RealType", Value = "SlideType")]
        public InArgument<int> SlideNumber { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("FormatSlideContent_ShapeNameDisplayName")]
        [LocalizedDescription("FormatSlideContent_ShapeNameDescription")]
        [RequiredArgument]
        [MetadataInfo(Key = "RealType", Value = "AnyShapeObjectAndTables")]
        [MetadataInfo(Key = "DependsOn", Value = nameof(SlideNumber), Type = "SlideType")]
        public InArgument<string> ContentToModify { get; set; }        

        public PptDocumentFormatSlideContent() : base(true) { }

        protected override void ExecuteDoWork(ActivityContext context, PptDocumentFormatSlideContentDescriptor descriptor)
        {
            var presentation = Presentation.GetNotNullOrThrow(context, UiPath_Presentations_Activities.FormatSlideContent_SourceIsInvalid);
            // Checked as positive but, unlike DeleteSlide, not decremented, so each model receives
            // the number exactly as entered.
            var slideNumber = SlideNumber.GetPositiveIntegerOrThrow(context, UiPath_Presentations_Activities.FormatSlideContent_SlideIndexGreaterThanZero);
            var shapeName = ContentToModify.GetNotNullOrEmptyOrThrow(context, UiPath_Presentations_Activities.FormatSlideContent_ShapeNameShouldNotBeEmpty);

            // Runs synchronously on the workflow thread rather than through Task.Run. The document
            // is disposed once every modification has been applied.
            using (var pptOpenXmlDocument = new PptOpenXmlDocument(presentation))
            {
                FormatSlideContentInternal(pptOpenXmlDocument, slideNumber, shapeName, descriptor.Modifications);
            }
        }

        /// <summary>
        /// Accepts any IPptOpenXmlDocument, so the modifications can be applied to a document
        /// opened by the caller.
        /// </summary>
        internal static void FormatSlideContentInternal(IPptOpenXmlDocument presentation, int slideNumber, string shapeName,
                                                                                    System.Collections.Generic.List<ISlideContentModicationModel> modifications)
        {
            // Zero passes this check; only a negative number raises the SlideIndexError message.
            if (slideNumber < 0)
                throw new ArgumentException(UiPath_Presentations_Activities.PptDocumentAddTextToSlide_SlideIndexError);

            // Models are applied in the order they were added to the list. SaveChages is called
            // after each model rather than once at the end. An empty list applies nothing and
            // never calls SaveChages.
            modifications.ForEach(modification =>
            {
                modification.Apply(presentation, slideNumber, shapeName);
                presentation.SaveChages();
            });
        }

        protected override string DoDisplayName => UiPath_Presentations_Activities.Do;

        protected override string NoChildActivitiesFoundError => UiPath_Presentations_Activities.NoChildActivitiesFound;

        /// <summary>
        /// Left empty; ExecuteDoWork validates its own inputs with specific messages.
        /// </summary>
        protected override void ValidateArguments(ActivityContext context) { }
    }
}
