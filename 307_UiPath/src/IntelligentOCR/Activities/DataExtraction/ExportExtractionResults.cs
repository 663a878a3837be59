/*
 * Workflow activity that turns an extraction result into a DataSet, optionally with confidence
 * values, and writes it to its output argument.
 */
using System;
using System.Activities;
using System.Data;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.IntelligentOCR.Activities.DataExtraction.ExtractionResults;

using Resources = UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities;

namespace UiPath.IntelligentOCR.Activities.DataExtraction
{
    [LocalizedDisplayName(nameof(Resources.ExportExtractionResultsDisplayName))]
    [LocalizedDescription(nameof(Resources.ExportExtractionResultsDescription))]
    public class ExportExtractionResults : CodeActivity
    {
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.ExtractionResultsDisplayName))]
        [LocalizedDescription(nameof(Resources.ExtractionResultsDescription))]
        [RequiredArgument]
        public InArgument<ExtractionResult> ExtractionResult { get; set; }

        /// <summary>
        /// Plain property rather than an argument, so it is fixed at design time and not evaluated
        /// on each run.
        /// </summary>
        [LocalizedDisplayName(nameof(Resources.IncludeConfidenceDisplayName))]
        [LocalizedDescription(nameof(Resources.IncludeConfidenceDescription))]
        public Boolean IncludeConfidence { get; set; }

        [LocalizedDisplayName(nameof(Resources.DataSetDisplayName))]
        [LocalizedDescription(nameof(Resources.DataSetDescription))]
        [LocalizedCategory(nameof(Resources.Output))]
        public OutArgument<DataSet> DataSet { get; set; }

        /// <summary>
        /// Reads the required input, calls AsDataSet with the IncludeConfidence flag and sets the
        /// output in one step; the activity keeps no state between runs.
        /// </summary>
        protected override void Execute(CodeActivityContext context)
        {
            ExtractionResult extractionResult = ExtractionResult.Get(context);
            DataSet.Set(context, extractionResult.AsDataSet(IncludeConfidence));
        }
    }
}
