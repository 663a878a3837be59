/*
 * Collects matching entries under one header, optionally tied to a schema table. The header text
 * and visibility are derived from the table, the entry count and the sort index.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Semantic.Activities.Models;
using UiPath.ClipboardAI.Properties;

namespace UiPath.ClipboardAI.ViewModels
{
    internal class MatchingEntriesGroup
    {
        private readonly SchemaElementTable _table;
        private bool _elementsFromDestination = true;

        public MatchingEntriesGroup(int sortIndex, SchemaElementTable table)
        {
            _table = table;
            SortIndex = sortIndex;
            Elements = new List<MatchingEntryViewModel>();
        }

        /// <summary>
        /// Without a table the header shows the entry count, for example 3 entries give
        /// "&lt;Items&gt; (3)". With a table it shows the table's column count, and the row count
        /// too in the non-destination branch.
        /// </summary>
        public string Header
        {
            get
            {
                if (_table is null)
                {
                    return $"{@UiPath_ClipboardAI.Items} ({Elements.Count})";
                }

                if (!_elementsFromDestination)
                {
                    return $"{@UiPath_ClipboardAI.TableItems} ({_table?.GetColumns().Count() ?? 0} {@UiPath_ClipboardAI.Columns}, {_table?.GetRowCount() ?? 0} {@UiPath_ClipboardAI.Rows})";
                }

                return $"{@UiPath_ClipboardAI.TableItems} ({_table?.GetColumns().Count() ?? 0} {@UiPath_ClipboardAI.Columns})";
            }
        }

        /// <summary>
        /// Non-table groups show a header only when SortIndex is above 0, so the group at index 0
        /// has none. Table groups always show one while entries come from the destination.
        /// </summary>
        public bool ShowHeader => _elementsFromDestination && (SortIndex > 0 || _table is not null);
        public string TableKey => _table?.Key;
        public int SortIndex { get; set; }

        public List<MatchingEntryViewModel> Elements { get; }

        public void AddElement(MatchingEntryViewModel element)
        {
            Elements.Add(element);
        }
    }
}
