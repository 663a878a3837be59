/*
 * Picks the basic or advanced filter by Mode and sends validation, argument registration and
 * filter building to it.
 */
using System.Activities;
using UiPath.Excel.Contract;

namespace UiPath.Excel.Activities.Business.Filter;

public class FilterArgument
{
    public BasicFilterArgument BasicFiltersArgument { get; set; }

    public AdvancedFilterArgument AdvancedFiltersArgument { get; set; }

    public FilterMode Mode { get; set; }

    /// <summary>
    /// Any Mode other than Basic selects the advanced filter.
    /// </summary>
    private IInnerFilter CurrentActiveFilter =>
        Mode == FilterMode.Basic ? BasicFiltersArgument : AdvancedFiltersArgument;

    internal void Validate(CodeActivityMetadata metadata)
    {
        if (CurrentActiveFilter is null)
        {
            metadata.AddValidationError(Properties.UiPath_Excel_Activities.ProvideAtLeastOneFilter);
        }

        // When the filter is null, the error above is the only one reported.
        CurrentActiveFilter?.Validate(metadata);
    }

    internal void RegisterArguments(CodeActivityMetadata metadata)
    {
        CurrentActiveFilter?.RegisterArguments(metadata);
    }

    internal IExcelFilter BuildFilter(AsyncCodeActivityContext context)
    {
        // No null guard here, so a set active filter is needed, which is what Validate checks for.
        return CurrentActiveFilter.BuildFilter(context);
    }
}
