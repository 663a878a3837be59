using System;
using System.Activities;
using System.Activities.Validation;
using System.ComponentModel;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Presentations.Activities.Constraints;
using UiPath.Presentations.Activities.Properties;
using UiPath.Shared.Activities;
using Resources = UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities;

namespace UiPath.Presentations.Activities
{
    /// <summary>
    /// Replace the shape from slide with a DataTable.
    /// </summary>
    public class ReplaceShapeWithDataTable : AsyncTaskCodeActivity
    {
        #region Properties

        /// <summary>
        /// Gets or sets the target presentation.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.ReplaceShapeWithDataTable_PresentationDisplayName))]
        [LocalizedDescription(nameof(Resources.ReplaceShapeWithDataTable_PresentationDescription))]
        [RequiredArgument]
        [MetadataInfo(Key = MetadataKeys.IsAutoFillTarget)]
        public InArgument<IPresentationQuickHandle> Presentation { get; set; }

        /// <summary>
        /// Gets or sets the slide index to search the shape at.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.ReplaceShapeWithDataTable_SlideIndexDisplayName))]
        [LocalizedDescription(nameof(Resources.ReplaceShapeWithDataTable_SlideIndexDescription))]
        [RequiredArgument]
        [MetadataInfo(Key = MetadataKeys.RealType, Value = MetadataValues.SlideType)]
        public InArgument<int> SlideIndex { get; set; }

        /// <summary>
        /// Gets or sets the name of the shape from slide, to cast into.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.ReplaceShapeWithDataTable_ShapeNameDisplayName))]
        [LocalizedDescription(nameof(Resources.ReplaceShapeWithDataTable_ShapeNameDescription))]
        [RequiredArgument]
        [MetadataInfo(Key = MetadataKeys.RealType, Value = MetadataValues.AnyShapeObjectAndTables)]
        [MetadataInfo(Key = MetadataKeys.DependsOn, Value = nameof(SlideIndex), Type = MetadataValues.SlideType)]
        public InArgument<string> ShapeName { get; set; }

        /// <summary>
        /// Gets or sets the DataTable to insert contant.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.ReplaceShapeWithDataTable_TableToInsertDisplayName))]
        [LocalizedDescription(nameof(Resources.ReplaceShapeWithDataTable_TableToInsertDescription))]
        [RequiredArgument]
        public InArgument<DataTable> TableToInsert { get; set; }

        /// <summary>
        /// Set it to true, if you want to exclude Table Headers.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Options))]
        [LocalizedDisplayName(nameof(Resources.ReplaceShapeWithDataTable_ExcludeHeadersName))]
        [LocalizedDescription(nameof(Resources.ReplaceShapeWithDataTable_ExcludeHeadersDescription))]
        [DefaultValue(false)]
        public bool ExcludeHeaders { get; set; }

        /// <summary>
        /// Specifies the insert behaviour for the table.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.ReplaceShapeWithDataTable_BehaviorDisplayName))]
        [LocalizedDescription(nameof(Resources.ReplaceShapeWithDataTable_BehaviorDescription))]
        public TableAppendMode AppendMode { get; set; }

        /// <summary>
        /// Gets or sets the zero-based index indicating the starting row at which table data will be populated. 
        /// This is applicable only to placeholder tables.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.ReplaceShapeWithDataTable_StartRowDisplayName))]
        [LocalizedDescription(nameof(Resources.ReplaceShapeWithDataTable_StartRowDescription))]
        public int StartRow { get; set; }

        /// <summary>
        /// Gets or sets the zero-based index indicating the starting column at which table data will be populated. 
        /// This is applicable only to placeholder tables.
        /// The default value is 1.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.ReplaceShapeWithDataTable_StartColumnDisplayName))]
        [LocalizedDescription(nameof(Resources.ReplaceShapeWithDataTable_StartColumnDescription))]
        public int StartColumn { get; set; } = 1;

        #endregion

        #region Constructors

        /// <summary>
        /// The default contructor of the class
        /// </summary>
        public ReplaceShapeWithDataTable()
            : this(new ConstraintsService())
        {
        }

        /// <summary>
        /// The public constructor passes a new ConstraintsService here; taking the service as a
        /// parameter lets a different one be supplied instead.
        /// </summary>
        internal ReplaceShapeWithDataTable(IConstraintsService constraintsService)
        {
            // The constraint from GetPresentationScopeConstraint is added to this activity's
            // Constraints, so it is checked during workflow validation rather than at run time.
            Constraints.Add(constraintsService.GetPresentationScopeConstraint());
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// All workflow arguments are read on the calling thread before Task.Run, because the
        /// activity context is only used here and not inside the background work.
        /// </summary>
        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // A null handle throws, using the argument-null message formatted with the
            // presentation display name.
            var presentation = Presentation.GetNotNullOrThrow(context, string.Format(Resources.ArgumentShouldNotBeNullMessage, Resources.ReplaceShapeWithDataTable_PresentationDisplayName)).AsInternal().GetPresentation();
            // The error message says the slide index must be greater than zero, so zero and
            // negative indexes are rejected before any slide is touched.
            var slideIndex = SlideIndex.GetPositiveIntegerOrThrow(context, Resources.ReplaceShapeWithDataTable_SlideIndexGreaterThanZero);
            // Both null and empty shape names are rejected here.
            var shapeName = ShapeName.GetNotNullOrEmptyOrThrow(context, string.Format(Resources.ArgumentShouldNotBeNullMessage, Resources.ReplaceShapeWithDataTable_ShapeNameDisplayName));
            var dataTable = TableToInsert.GetNotNullOrThrow(context, string.Format(Resources.ArgumentShouldNotBeNullMessage, Resources.ReplaceShapeWithDataTable_TableToInsertDisplayName));

            // The slide operation runs on a thread-pool thread. Cancelling the token only stops
            // the task if it has not started yet; once AddToDataTableInternal is running, it runs
            // to the end.
            await Task.Run(() =>
            {
                // StartRow and StartColumn are passed through without checks. StartColumn defaults
                // to 1 on both the property and the helper, and StartRow defaults to 0.
                AddToDataTableInternal(presentation, slideIndex, shapeName, dataTable, AppendMode, ExcludeHeaders, StartRow, StartColumn);
            }, cancellationToken);

            // There is no output argument, so the completion callback does nothing.
            return _ => { };
        }

        /// <summary>
        /// This is internal and static so the table insertion can be called with a ready
        /// IPresentation, without a workflow context.
        /// </summary>
        internal static void AddToDataTableInternal(IPresentation presentation, int slideIndex, string shapeName, DataTable dataTable, TableAppendMode tableAppendMode, bool excludeHeaders = false, int startRow = default, int startColumn = 1)
        {
            // The argument order here differs from the helper's own parameters: excludeHeaders
            // comes before tableAppendMode.
            presentation.SlideOperations.AddToDataTable(slideIndex, shapeName, dataTable, excludeHeaders, tableAppendMode, startRow, startColumn);
        }

        #endregion
    }
}
