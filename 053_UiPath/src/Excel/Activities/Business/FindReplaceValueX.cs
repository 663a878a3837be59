/*
 * Finds, replaces or clears a value inside a range and outputs a cell address. Both design-time
 * and run-time checks reject a LookIn other than None for any operation except Find. ExecuteAsync
 * resolves the range, checks the search value, runs FindReplaceValueInternal on a worker task, and
 * writes the returned address to FoundAt in the completion delegate. The internal method resolves
 * the range's address and sheet through the workbook's metadata, then packs them with the match
 * options into FindOrReplaceParams for the workbook's find-and-replace operations.
 */
using System.Activities;
using System.ComponentModel;
using System;
using UiPath.Excel.Contract;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities.Business
{
    [ToolboxItemFilter("Modern")]
    [ToolboxItemFilter("Business")]
    public class FindReplaceValueX : ExcelBusinessActivity
    {
        #region Constructors

        #endregion


        #region Properties

        /// <summary>
        /// Gets or sets the Operation - Find, Replace or Clear
        /// </summary>
        [LocalizedCategory(nameof(Properties.UiPath_Excel_Activities.Input))]
        [LocalizedDisplayName(nameof(Properties.UiPath_Excel_Activities.FindReplaceValueX_Operation_DisplayName))]
        [RequiredArgument]
        public FindReplaceOptions Operation { get; set; } = FindReplaceOptions.Find;

        /// <summary>
        /// Gets or sets the range to search in.
        /// </summary>
        [LocalizedCategory(nameof(Properties.UiPath_Excel_Activities.Input))]
        [LocalizedDisplayName(nameof(Properties.UiPath_Excel_Activities.FindReplaceValueX_WhereToSearch_DisplayName))]
        [RequiredArgument]
        public InArgument<IReadRangeRef> WhereToSearch { get; set; }

        /// <summary>
        /// Gets or sets the search string 
        /// </summary>
        [LocalizedCategory(nameof(Properties.UiPath_Excel_Activities.Input))]
        [LocalizedDisplayName(nameof(Properties.UiPath_Excel_Activities.FindReplaceValueX_ValueToFind_DisplayName))]
        [MetadataInfo(Key = UiPath.Shared.Activities.Constants.RemoveBlankTextOption)]
        [RequiredArgument]
        public InArgument<object> ValueToFind { get; set; }

        /// <summary>
        /// Gets or sets the value to replace with 
        /// </summary>
        [LocalizedCategory(nameof(Properties.UiPath_Excel_Activities.Input))]
        [LocalizedDisplayName(nameof(Properties.UiPath_Excel_Activities.FindReplaceValueX_ReplaceWith_DisplayName))]
        public InArgument<object> ReplaceWith { get; set; }

        /// <summary>
        /// Only honored by Find. Any other operation combined with a LookIn other than None is
        /// flagged in CacheMetadata and rejected again in CheckParameters.
        /// </summary>
        [LocalizedCategory(nameof(Properties.UiPath_Excel_Activities.Input))]
        [LocalizedDisplayName(nameof(Properties.UiPath_Excel_Activities.FindReplaceValueX_LookIn_DisplayName))]
        public Contract.LookInOptions LookIn { get; set; }

        [LocalizedCategory(nameof(Properties.UiPath_Excel_Activities.Input))]
        [LocalizedDisplayName(nameof(Properties.UiPath_Excel_Activities.FindReplaceValueX_MatchCase_DisplayName))]
        [DefaultValue(false)]
        public bool MatchCase { get; set; }

        [LocalizedCategory(nameof(Properties.UiPath_Excel_Activities.Input))]
        [LocalizedDisplayName(nameof(Properties.UiPath_Excel_Activities.FindReplaceValueX_MatchEntireCellContents_DisplayName))]
        [DefaultValue(false)]
        public bool MatchEntireCellContents { get; set; }

        /// <summary>
        /// Gets or sets output range of found cell
        /// </summary>
        [LocalizedCategory(nameof(Properties.UiPath_Excel_Activities.Output))]
        [LocalizedDisplayName(nameof(Properties.UiPath_Excel_Activities.FindReplaceValueX_FoundAt_DisplayName))]
        public OutArgument<string> FoundAt { get; set; }
        #endregion


        #region Protected Methods

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Adds a design-time error for the same combination that CheckParameters rejects at
            // run time.
            if(Operation != FindReplaceOptions.Find && LookIn != Contract.LookInOptions.None)
            {
                metadata.AddValidationError(new System.Activities.Validation.ValidationError(Properties.UiPath_Excel_Activities.FindReplaceValueX_CanOnlyReplaceInValuesError));
            }
        }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // If the range argument is invalid, the error message is built by inserting the Range
            // resource text into RangeArgumentInvalid.
            var whereToFindRange = ExcelActivityArgumentHelper.GetValidRangeOrThrow<IReadRangeRef>(WhereToSearch, context, 
                                                                                    string.Format(Properties.UiPath_Excel_Activities.RangeArgumentInvalid, Properties.UiPath_Excel_Activities.Range));
            var valueToFind = ValueToFind.Get(context);
            // Validation happens before ReplaceWith is read and before the worker task starts, so
            // a bad search value fails without touching the workbook.
            CheckParameters(valueToFind, Operation, LookIn);
            var replaceWith = ReplaceWith.Get(context);
            string resultAddress = null;
            // The address is stored in a local and is only moved into FoundAt by the returned
            // delegate, on the completion context.
            await Task.Run(() => { resultAddress = FindReplaceValueInternal(whereToFindRange, valueToFind, Operation, replaceWith, LookIn, MatchCase, MatchEntireCellContents); }, cancellationToken);
            return (ctx) => { FoundAt.Set(ctx, resultAddress); };
        }

        #endregion


        #region Internal Methods

        internal static void CheckParameters(object valueToFind, FindReplaceOptions operation, LookInOptions lookIn)
        {
            // The value is checked through its string form. Null and values whose ToString is
            // empty are rejected, while 0 becomes "0" and a single space becomes " ", so both
            // pass.
            if(string.IsNullOrEmpty(valueToFind?.ToString()))
            {
                throw new ArgumentException("valueToFind");
            }
            // Repeats the design-time LookIn rule for callers that reach the static methods
            // directly.
            if(operation != FindReplaceOptions.Find && lookIn != LookInOptions.None)
            {
                throw new ArgumentException(Properties.UiPath_Excel_Activities.FindReplaceValueX_CanOnlyReplaceInValuesError);
            }
        }

        internal static string FindReplaceValueInternal(IReadRangeRef whereToFindRange, object valueToFind, FindReplaceOptions operation, object replaceWith, LookInOptions lookIn, bool matchCase, bool matchEntireCellContents)
        {
            var workbook = whereToFindRange.AsInternal().Parent.GetWorkbook();
            workbook.SetSheet(whereToFindRange.Worksheet, false);
            // The search uses the address and sheet returned by the metadata lookup, not the
            // range's own Address and Worksheet.
            var exceMetadata = workbook.MetadataOperations.GetExcelMetadataForRange(whereToFindRange.Address, whereToFindRange.Worksheet, false, false);
            var findReplaceParams = new FindOrReplaceParams
            {
                LookIn = lookIn,
                MatchCase = matchCase,
                MatchEntireCellContent = matchEntireCellContents,
                RangeAddress = exceMetadata.Address,
                Sheet = (exceMetadata.Worksheet),
                ReplaceWith = replaceWith,
                ValueToFind = valueToFind
            };
            // Whatever string FindOrReplace returns for the chosen operation is passed straight
            // back to ExecuteAsync as the FoundAt value.
            return workbook.FindReplaceOperations.FindOrReplace(operation, findReplaceParams);
        }
        #endregion
    }
}
