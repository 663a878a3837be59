/*
 * Supplies the predefined separator names as autocomplete choices for a separator argument. The
 * constructor builds the name list once from the DefaultSeparators enum, leaving out Custom, and
 * configures a single data source. Each query filters those names by name or by mapped character,
 * pages the matches with skip and limit, and puts the page into that shared data source. Its
 * converters turn a chosen name into a literal argument holding the separator character, and turn
 * an argument back into a name.
 */
using System;
using System.Activities;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Activities.Api.Base;
using UiPath.Core.Activities;
using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Services;

namespace UiPath.Activities.System.Programming.String;

/// <summary>
/// Generate IDataSource for the Separator
/// </summary>
internal class SeparatorDynamicDataSourceBuilder : IDynamicDataSourceBuilder
{
    /// <summary>
    /// Names of the DefaultSeparators members other than Custom, in the order Enum.GetValues
    /// returns them.
    /// </summary>
    protected IList<string> _separators;
    protected readonly IAccessProvider _tokenProvider;
    /// <summary>
    /// One instance is reused for every query, so each call replaces the Data that the previous
    /// result exposed.
    /// </summary>
    internal DataSource<string> SeparatorDataSource { get; set; }
    private static Dictionary<string, string> DefaultSeparatorLabels = new () {
        {"NewLine", Properties.UiPath_System_Activities.TextToLeftRight_NewLineSeparator },
        {"Space", Properties.UiPath_System_Activities.TextToLeftRight_SpaceSeparator },
        {"Tab", Properties.UiPath_System_Activities.TextToLeftRight_TabSeparator },
        {"Comma", Properties.UiPath_System_Activities.TextToLeftRight_CommaSeparator + " ( , )" },
        {"Colon", Properties.UiPath_System_Activities.TextToLeftRight_ColonSeparator + " ( : )" },
        {"SemiColon", Properties.UiPath_System_Activities.TextToLeftRight_SemiColonSeparator + " ( ; )" },
        {"EqualsSign", Properties.UiPath_System_Activities.TextToLeftRight_EqualsSignSeparator + " ( = )" },
    };

    public SeparatorDynamicDataSourceBuilder(IAccessProvider tokenProvider)
    {
        _tokenProvider = tokenProvider;
        // Custom is filtered out here, so it never appears among the suggestions.
        _separators = Enum.GetValues<TextToLeftRight.DefaultSeparators>()
            .Where(s => s != TextToLeftRight.DefaultSeparators.Custom)
            .Select(s => s.ToString())
            .ToList();
        ConfigureSeparatorDataSource();
    }

    public virtual async ValueTask<IDataSource> GetDynamicDataSourceAsync(string searchText, int limit, int skip, CancellationToken ct = default)
    {
        // Filtering runs before Skip and Take, so paging counts only matching names; with five
        // matches, skip 2 and limit 3 return the third to fifth.
        var separatorValues = _separators.Where(s => MatchesPattern(s, searchText)).Skip(skip).Take(limit).ToArray();
        // The returned object is the same instance on every call, now holding only this page.
        SeparatorDataSource.Data = separatorValues;
        return SeparatorDataSource;
    }

    /// <summary>
    /// Legacy overload that always requests the first page by passing skip 0.
    /// </summary>
    [Obsolete("Please use the override that supports pagination!")]
    public virtual async ValueTask<IDataSource> GetDynamicDataSourceAsync(string searchText, int limit, CancellationToken ct = default)
    {
        return await GetDynamicDataSourceAsync(searchText, limit, 0, ct);
    }

    /// <summary>
    /// A name matches if it contains the search text ignoring case ("comma" finds "Comma"), or else
    /// if its mapped separator character equals the text exactly; a null mapping never matches, and
    /// an empty search text matches every name.
    /// </summary>
    private bool MatchesPattern(string separator, string searchText)
    {
        if (separator.Contains(searchText, StringComparison.InvariantCultureIgnoreCase))
            return true;
        var newSeparatorValue = SeparatorUtils.ToSeparatorCharacter(separator);
        return newSeparatorValue?.Equals(searchText) ?? false;
    }

    private void ConfigureSeparatorDataSource()
    {
        // The id is the separator character, falling back to the name when there is no mapping,
        // and the label is the raw name; reading back gives null when the argument has no readable
        // value.
        SeparatorDataSource = DataSourceBuilder<string>
            .WithId(s => SeparatorUtils.ToSeparatorCharacter(s) ?? s)
            .WithLabel(s => s)
            .WithSingleItemConverter<InArgument<string>>(s => ArgumentFactoryHelper.CreateLiteralArgument<string>(SeparatorUtils.ToSeparatorCharacter(s)), s => s.TryGetInArgumentValue(out string value) ? SeparatorUtils.ToSeparatorString(value) : null)
            .Build();
    }
}
