/*
 * A filter in two phases: check and register arguments at metadata time, then build the
 * IExcelFilter from the runtime context.
 */
using System.Activities;
using UiPath.Excel.Contract;

namespace UiPath.Excel.Activities.Business.Filter
{
    internal interface IInnerFilter
    {
        /// <summary>
        /// Validate and RegisterArguments take CodeActivityMetadata, so they run while the activity
        /// caches metadata, before execution.
        /// </summary>
        void Validate(CodeActivityMetadata metadata);
        void RegisterArguments(CodeActivityMetadata metadata);
        /// <summary>
        /// Runs during async execution and can read the arguments registered above.
        /// </summary>
        IExcelFilter BuildFilter(AsyncCodeActivityContext context);
    }
}
