using System.Activities;
using System.Activities.Metadata;
using UiPath.Excel.Activities.Interfaces;
using UiPath.Excel.Contract;

namespace UiPath.Excel.Activities.Business.Filter
{
    /// <summary>
    /// Validate and RegisterArguments take cache metadata, while BuildFilter runs later with the
    /// execution context.
    /// </summary>
    internal interface IInnerFilter
    {
        void Validate(CodeActivityMetadata metadata);
        void RegisterArguments(CodeActivityMetadata metadata);
        IExcelFilter BuildFilter(AsyncCodeActivityContext context);
    }
}
