/*
 * Filter built from a list of string arguments. Validation needs at least one bound entry, and the
 * evaluated values keep their list positions.
 */
using System.Activities;
using UiPath.Excel.Contract;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities.Business.Filter;

public class BasicFilterArgument : IInnerFilter
{
    public List<InArgument<string>> BasicFilters { get; set; }
        
    void IInnerFilter.Validate(CodeActivityMetadata metadata)
    {
        // An empty list also fails, since All is true for no elements.
        if (BasicFilters == null || BasicFilters.All(x => x?.Expression == null))
            metadata.AddValidationError(Properties.UiPath_Excel_Activities.ProvideAtLeastOneFilter);
    }
        
    void IInnerFilter.RegisterArguments(CodeActivityMetadata metadata)
    {
        if (BasicFilters == null)
            return;
        ActivityArgumentHelper.AddMultipleNonGenericArgumentsToMetadata(BasicFilters, metadata, null);
    }
        
    IExcelFilter IInnerFilter.BuildFilter(AsyncCodeActivityContext context)
    {
        // A null entry gives a null value in the same position.
        return ExcelFilterFactory.BuildBasicFilter(BasicFilters.Select(x => x?.Get(context)).ToList());
    }
}
