/*
 * Replaces a named shape on one slide of a presentation file with the contents of a DataTable and
 * saves the file. ExecuteAsync validates the file path, slide index, shape name and table through
 * the argument helpers. It then opens the file with PptOpenXmlDocument on a thread-pool task and
 * calls ReplaceShapeWithDataTableInternal. That method finds the slide by position, has it perform
 * the replacement with the header, append-mode and start-cell options, and saves. No outputs are
 * set.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared.Activities;
using Resources = UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities;

namespace UiPath.Presentations.Activities
{
    [ToolboxItemFilter("Development")]
    public class PptDocumentReplaceShapeWithDataTable : AsyncTaskCodeActivity
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.PptDocumentAddTextToSlide_PresentationDisplayName))]
        [LocalizedDescription(nameof(Resources.PptDocumentAddTextToSlide_PresentationDescription))]
        [RequiredArgument]
        public InArgument<string> FilePath { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.ReplaceShapeWithDataTable_SlideIndexDisplayName))]
        [LocalizedDescription(nameof(Resources.ReplaceShapeWithDataTable_SlideIndexDescription))]
        [RequiredArgument]
        [MetadataInfo(Key = "RealType", Value = "SlideType")]
        public InArgument<int> SlideIndex { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.ReplaceShapeWithDataTable_ShapeNameDisplayName))]
        [LocalizedDescription(nameof(Resources.ReplaceShapeWithDataTable_ShapeNameDescription))]
        [RequiredArgument]
        [MetadataInfo(Key = "RealType", Value = "AnyShapeObjectAndTables")]
        [MetadataInfo(Key = "DependsOn", Value = "SlideIndex", Type = "SlideType")]
        public InArgument<string> ShapeName { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.ReplaceShapeWithDataTable_TableToInsertDisplayName))]
        [LocalizedDescription(nameof(Resources.ReplaceShapeWithDataTable_TableToInsertDescription))]
        [RequiredArgument]
        public InArgument<DataTable> TableToInsert { get; set; }

        /// <summary>
        /// ExcludeHeaders, AppendMode, StartRow and StartColumn are plain properties, fixed at
        /// design time and read directly from the activity when the background task runs.
        /// </summary>
        [LocalizedCategory("Options")]
        [LocalizedDisplayName(nameof(Resources.ReplaceShapeWithDataTable_ExcludeHeadersName))]
        [LocalizedDescription(nameof(Resources.ReplaceShapeWithDataTable_ExcludeHeadersDescription))]
        [DefaultValue(false)]
        public bool ExcludeHeaders { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.ReplaceShapeWithDataTable_BehaviorDisplayName))]
        [LocalizedDescription(nameof(Resources.ReplaceShapeWithDataTable_BehaviorDescription))]
        public TableAppendMode AppendMode { get; set; }

        /// <summary>
        /// Defaults to 0 on the property and in the internal method, while StartColumn defaults to
        /// 1 in both places; the values are handed on to the slide unchanged.
        /// </summary>
        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.ReplaceShapeWithDataTable_StartRowDisplayName))]
        [LocalizedDescription(nameof(Resources.ReplaceShapeWithDataTable_StartRowDescription))]
        public int StartRow { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.ReplaceShapeWithDataTable_StartColumnDisplayName))]
        [LocalizedDescription(nameof(Resources.ReplaceShapeWithDataTable_StartColumnDescription))]
        public int StartColumn { get; set; } = 1;

        /// <summary>
        /// Adds nothing beyond the base metadata, so the option properties get no design-time
        /// validation here.
        /// </summary>
        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
        }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // The display-name resource is formatted into the shared null-argument message so the
            // error names the offending input.
            var filePath = FilePath.GetNotNullOrThrow(context, string.Format(Resources.ArgumentShouldNotBeNullMessage, Resources.ReplaceShapeWithDataTable_PresentationDisplayName));
            // Rejects non-positive indexes before the file is opened, so values such as 0 or -2
            // never reach the background task.
            var slideIndex = SlideIndex.GetPositiveIntegerOrThrow(context, Resources.ReplaceShapeWithDataTable_SlideIndexGreaterThanZero);
            var shapeName = ShapeName.GetNotNullOrEmptyOrThrow(context, string.Format(Resources.ArgumentShouldNotBeNullMessage, Resources.ReplaceShapeWithDataTable_ShapeNameDisplayName));
            var table = TableToInsert.GetNotNullOrThrow(context, string.Format(Resources.ArgumentShouldNotBeNullMessage, Resources.ReplaceShapeWithDataTable_TableToInsertDisplayName));

            await Task.Run(() =>
            {
                // The using declaration disposes the document when the lambda ends, which is after
                // SaveChages has been called inside the internal method.
                using var presentation = new PptOpenXmlDocument(filePath);
                ReplaceShapeWithDataTableInternal(presentation, slideIndex, shapeName, table, ExcludeHeaders, AppendMode, StartRow, StartColumn);
            }, cancellationToken);

            return _ =>
            {
                // Nothing to do here
            };
        }

        internal static void ReplaceShapeWithDataTableInternal(IPptOpenXmlDocument presentation, int slideIndex, string shapeName,
            DataTable dataTable, bool excludeHeaders, TableAppendMode appendMode, int startRow = 0, int startColumn = 1)
        {
            // Only negative values are rejected here, so a direct caller passing 0 reaches
            // GetSlideByPosition; the run path has already excluded that value.
            if (slideIndex < 0)
                throw new ArgumentException(Resources.PptDocumentAddTextToSlide_SlideIndexError);

            var slide = presentation.GetSlideByPosition(slideIndex);
            slide.ReplaceShapeWithDataTable(shapeName, dataTable, excludeHeaders, appendMode, startRow, startColumn);

            // Saving is the last step, so if the slide lookup or the replacement throws, the save
            // is never reached.
            presentation.SaveChages();
        }
    }
}
