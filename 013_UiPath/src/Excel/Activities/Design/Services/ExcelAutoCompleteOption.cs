/*
 * Extends the autocomplete option with a reference type, grouping data and child options.
 * DefaultChildren starts as an empty list, so callers can add to it directly.
 */
using System.Collections.Generic;
using UiPath.Activities.Contracts.Services;

namespace UiPath.Excel.Activities.Design.Services
{
    internal class ExcelAutoCompleteOption : AutoCompleteOption
    {
        public System.Type RefType { get; set; }

        public IList<AutoCompleteOption> DefaultChildren { get; set; } = new List<AutoCompleteOption>();

        public bool IsGroupOption { get; set; }

        public string GroupKey { get; set; }
    }
}
