/*
 * Wraps one schema matching element as a destination entry and exposes its target element's
 * identifier, display name, query and index. The date format is read once, at construction, and
 * IsDateTime is true only when that format is non-null. Filter supports a case-insensitive search
 * on the display name.
 */
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Shared.Activities.Design.ViewModels;

namespace UiPath.ClipboardAI.ViewModels;

internal class StructuredDestinationEntryViewModel : BaseViewModel
{
    private readonly SchemaMatchingElement _matching;

    private bool _isDateTime;

    private string _dateFormat;

    public StructuredDestinationEntryViewModel(SchemaMatchingElement matching)
    {
        _matching = matching;
        LoadDateTimeData();
    }

    public string Key => _matching.TargetElement.GetIdentifier();

    public string DisplayKey => _matching.TargetElement.GetDisplayName(false);

    public string Query => _matching.TargetElement.GetQuery();

    public bool IsDateTime
    {
        get
        {
            return _isDateTime;
        }
        private set
        {
            SetIfChanged(ref _isDateTime, value, "IsDateTime");
        }
    }

    public string DateFormat
    {
        get
        {
            return _dateFormat;
        }
        private set
        {
            SetIfChanged(ref _dateFormat, value, "DateFormat");
        }
    }

    public int Index => _matching.TargetElement.Index;

    /// <summary>
    /// Matches when the display name contains the filter text in any case, e.g. "ord" matches
    /// "Order Date"; a null display name never matches.
    /// </summary>
    public bool Filter(string filterExpression)
    {
        return DisplayKey != null && DisplayKey.IndexOf(filterExpression, StringComparison.OrdinalIgnoreCase) != -1;
    }

    /// <summary>
    /// Runs only from the constructor, so later changes to the target's date format are not picked
    /// up; the format is assigned first because the flag is computed from it.
    /// </summary>
    private void LoadDateTimeData()
    {
        if (_matching.TargetElement == null)
        {
            IsDateTime = false;
            DateFormat = null;
        }
        else
        {
            DateFormat = _matching.TargetElement.DateFormat;
            IsDateTime = DateFormat != null;
        }
    }
}
