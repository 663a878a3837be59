// Stand-in for the data filters of the commercial controls' shared library: a filter answers
// whether an item matches; the string filter matches text that contains its value, ignoring case.
using System;

namespace ActiproSoftware.Windows.Data.Filtering
{
    public enum DataFilterResult
    {
        Match,
        NoMatch,
        Pass = Match,
        Fail = NoMatch,
        Included = Match,
        Excluded = NoMatch
    }

    public interface IDataFilter
    {
        DataFilterResult Filter(object item, object context);
    }

    public abstract class StringFilterBase : IDataFilter
    {
        public string Value { get; set; }

        public abstract DataFilterResult Filter(object item, object context);

        /// <summary>An empty filter value matches any text; null text matches only an empty value.</summary>
        protected bool FilterByString(string text, string filterValue)
        {
            if (string.IsNullOrEmpty(filterValue))
            {
                return true;
            }

            return text != null && text.IndexOf(filterValue, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
