/*
 * Holds the ExtractTable options: whether row 0 becomes the header when no TH row exists, whether
 * nested tables are extracted and merged, and a row predicate. Default builds a new instance with
 * inner extraction on and the header fallback off.
 */
using UiPath.Semantic.Activities.Services.Js;

namespace UiPath.Semantic.Activities.Services;
internal record HTMLTableExtractorSettings
{
    private readonly bool _useFirstRowAsHeaderRow;
    private readonly bool _enableInnerTableExtraction = true;
    /// <summary>
    /// Null keeps every TR row.
    /// </summary>
    private readonly Func<WebElementData, bool>? _rowFilter;

    public bool UseFirstRowAsHeaderRow
    {
        get
        {
            return _useFirstRowAsHeaderRow;
        }

        init
        {
            _useFirstRowAsHeaderRow = value;
        }
    }

    public bool EnableInnerTableExtraction
    {
        get
        {
            return _enableInnerTableExtraction;
        }

        init
        {
            _enableInnerTableExtraction = value;
        }
    }

    public Func<WebElementData, bool>? RowFilter
    {
        get
        {
            return _rowFilter;
        }

        init
        {
            _rowFilter = value;
        }
    }

    public static HTMLTableExtractorSettings Default => new();
}
