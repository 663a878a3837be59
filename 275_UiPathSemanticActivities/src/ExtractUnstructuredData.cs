/*
 * Runs a semantic extraction on text, a file path or an on-screen element against a schema string,
 * and exposes the result as the ExtractedData output. ExecuteAsync reads every argument into one
 * ExtractUnstructuredDataData and searches for the target node only when InputType is UIElement.
 * It then passes the bundle to the action service, which returns a UIExtractedData. That value
 * travels inside an ActivityResult to OnEndExecute, which runs after ExecuteAsync and copies the
 * value to the output.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Semantic.Activities.Properties;
using UiPath.UIAutomationNext.Activities;
using UiPath.UIAutomationNext.Activities.Attributes;
using UiPath.UIAutomationNext.Attributes;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities
{
    [RefreshProperties(RefreshProperties.Repaint)]
    [ActivityTypeAttribute(SelectionActivityType.Semantic)]
    [ActivityOptions(
        IsOffsetPointEnabled = false,
        IsAppCardOptional = true,
        IsApplicationAreaValidTarget = true,
        TargetMode = TargetRequireMode.ImageBased,
        RequiresForeground = true)]
    [LocalizedActivityCategory]
    [LocalizedDisplayName(nameof(Resources.ActivityNameSemanticExtractSchema))]
    [LocalizedDescription(nameof(Resources.ActivityDescriptionSemanticExtractSchema))]
    public class ExtractUnstructuredData : TargetBase
    {
        /// <summary>
        /// Built through CreateService with the constructor's resolver; Lazy defers building the
        /// service until ExecuteAsync first reads Value.
        /// </summary>
        private readonly Lazy<ISemanticActivityActionService> _activityActionService;

        /// <summary>
        /// Constructor used for design time activity creation.
        /// </summary>
        public ExtractUnstructuredData() : this(null)
        {
        }

        /// <summary>
        /// Both constructors end here; the public one passes a null resolver, which is used only in
        /// the CreateService call.
        /// </summary>
        internal ExtractUnstructuredData(IServiceResolver resolver)
        {
            _activityActionService = CreateService<ISemanticActivityActionService>(resolver);
        }

        /// <summary>
        /// If set, continue executing the remaining activities even if the current activity has failed.
        /// </summary>
        [LocalizedCategory(nameof(Resources.CategoryCommon))]
        [LocalizedDisplayName(nameof(Resources.PropertyContinueOnError))]
        [LocalizedDescription(nameof(Resources.PropertyContinueOnErrorDescription))]
        [DefaultValue(null)]
        public override InArgument<bool> ContinueOnError { get; set; }

        [LocalizedCategory(nameof(Resources.CategoryInput))]
        [LocalizedDisplayName(nameof(Resources.PropertyText))]
        [LocalizedDescription(nameof(Resources.PropertySourceTextDescription))]
        [DefaultValue(null)]
        public InArgument<string> Text { get; set; }

        [LocalizedCategory(nameof(Resources.CategoryInput))]
        [LocalizedDisplayName(nameof(Resources.PropertyFilePath))]
        [LocalizedDescription(nameof(Resources.PropertySourceFilePathDescription))]
        [DefaultValue(null)]
        public InArgument<string> FilePath { get; set; }

        [LocalizedCategory(nameof(Resources.CategoryInput))]
        [LocalizedDisplayName(nameof(Resources.PropertySchema))]
        [LocalizedDescription(nameof(Resources.PropertySchemaDescription))]
        [DefaultValue(null)]
        public InArgument<string> Schema { get; set; }

        /// <summary>
        /// Hidden from the property grid; it decides whether ExecuteAsync searches the screen for a
        /// node, and it is copied into the request.
        /// </summary>
        [Browsable(false)]
        public ExtractUnstructuredDataInputType InputType { get; set; }

        [LocalizedCategory(nameof(Resources.CategoryOutput))]
        [LocalizedDisplayName(nameof(Resources.PropertySchemaData))]
        [LocalizedDescription(nameof(Resources.PropertySchemaDataDescription))]
        [DefaultValue(null)]
        public OutArgument<UIExtractedData> ExtractedData { get; set; }

        internal override async Task<ActivityResult> ExecuteAsync(IActivityContextWrapper context,
            CancellationToken cancellationToken)
        {
            // Prepared first because the node search and the returned result both need this
            // context.
            IRuntimeContext runtimeContext = PrepareRuntimeContext(context, cancellationToken);

            // Every input is read whatever InputType is; DelayAfter is converted to milliseconds,
            // and Schema travels as SchemaAsCsvString.
            var data = new ExtractUnstructuredDataData
            {
                Text = Text.Get(context),
                FilePath = FilePath.Get(context),
                DelayAfter = DelayAfter.GetAsMilliseconds(context),
                SchemaAsCsvString = Schema.Get(context),
                InputType = InputType
            };

            // Only UIElement input searches the screen; for the other input types Node keeps its
            // initial value, and that value still goes into the result.
            if (InputType == ExtractUnstructuredDataInputType.UIElement)
            {
                data.Node = await SearchNodeAsync(runtimeContext, cancellationToken);
            }

            // Reading Value builds the service on first use; the cancellation token flows on to
            // the extraction call.
            UIExtractedData result = await _activityActionService.Value.ExtractUnstructuredDataAsync(data, cancellationToken);

            // The typed result lets OnEndExecute find the extracted value.
            return new ActivityResult<UIExtractedData>(runtimeContext, data.Node, result);
        }

        internal override void OnEndExecute(ActivityContext context, ActivityResult result)
        {
            base.OnEndExecute(context, result);
            // A result of another type leaves ExtractedData unassigned; the null-conditional call
            // skips the output when no argument is bound.
            if (result is ActivityResult<UIExtractedData> semanticResult)
            {
                ExtractedData?.Set(context, semanticResult.Value);
            }
        }
    }
}
