/*
 * Flattens an element tree into plain text. Scrape walks the tree recursively down to _maxDepth
 * and skips invisible elements. It special-cases combo boxes, tab controls, trees and tables, and
 * ordinary leaves contribute their text, content or header attribute. Pieces are joined with CRLF
 * through AddSeparatorAndText, which drops empty text, and table cells are joined by tabs. Values
 * that are not elements, such as selected items, headers and cells, go through the injected
 * ITextScraper.
 */
using Search.Contracts.Public;
using System.Linq;
using System.Text;
using WpfHook.Scraping.Contracts;
using WpfHook.Scraping.Text;
using UiPath.FromPortable.Attributes;
using System.Windows.Controls;

namespace WpfHook.Scraping.FullText
{
    class FullTextScraper
    {
        private const string CellSeparator = "\t";
        private const string ControlSeparator = "\r\n";

        /// <summary>
        /// The root is depth 0. Children are visited only while depth is below _maxDepth, and an
        /// element at exactly _maxDepth is read as a leaf. With _maxDepth 2, for example,
        /// grandchildren give only their own text.
        /// </summary>
        private int _maxDepth;
        /// <summary>
        /// Counts tree levels from 0 at the top items. With a value of 1, only the top items and
        /// their direct children are written.
        /// </summary>
        private int _maxDepthForTreeViewControl;

        ITextScraper _cellScraper;

        public FullTextScraper(int maxDepth, int maxDepthForTreeViewControl, ITextScraper cellScraper)
        {
            _maxDepth = maxDepth;
            _maxDepthForTreeViewControl = maxDepthForTreeViewControl;
            _cellScraper = cellScraper;
        }
        public string Scrape(IElement element)
        {
            var stringBuilder = new StringBuilder();
            Scrape(element, stringBuilder, 0, null);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// When presetVisibility is null, each element's IsVisible is asked. When a value is given,
        /// it replaces that check for every descendant too, because it is passed down unchanged.
        /// </summary>
        void Scrape(IElement e, StringBuilder stringBuilder, int depth, bool? presetVisibility)
        {
            if (e.IsNull() || _maxDepth < depth) 
                return;
            var visibility = presetVisibility != null ? (bool)presetVisibility : e.IsVisible();
            if (!visibility)
                return;

            // A closed combo box contributes only its selected item, read through the cell
            // scraper. It contributes nothing when SelectedIndex is -1.
            if (e.Real is ComboBox combo)
            {
                if (combo.IsDropDownOpen) // To let children scrape the combo box items.
                    ; // Let it fall through following the generic code path.
                else
                {
                    if (combo.SelectedIndex == -1)
                        return;
                    object obj = combo.SelectedItem;
                    string txt = _cellScraper.ScrapeObject(obj);
                    stringBuilder.AddSeparatorAndText(ControlSeparator, txt);
                    return;
                }
            }
            // Only the selected tab is written: its header, then its content, each on its own
            // line. A selected item that is not a TabItem is scraped as a single object. The tab
            // control's children are never walked.
            if (e.Real is TabControl tabControl)
            {
                if (tabControl.SelectedItem is TabItem tabItem)
                {
                    string hd = _cellScraper.ScrapeObject(tabItem.Header);
                    string ct = _cellScraper.ScrapeObject(tabItem.Content);
                    stringBuilder.AddSeparatorAndText(ControlSeparator, hd);
                    stringBuilder.AddSeparatorAndText(ControlSeparator, ct);
                }
                else
                {
                    string ct = _cellScraper.ScrapeObject(tabControl.SelectedItem);
                    stringBuilder.AddSeparatorAndText(ControlSeparator, ct);
                }
                return;
            }
            // Each top item starts at tree depth 0 with the element depth unchanged. An item that
            // is a data object rather than a TreeViewItem is scraped as one object and is not
            // descended into.
            if (e.Real is TreeView tr)
            {
                for (int i = 0; i < tr.Items.Count; i++)
                    DumpTreeItems(tr.Items[i], stringBuilder, depth, 0);
                return;
            }
            // A TreeViewItem reached directly is dumped as if it were a top item, so indentation
            // is relative to it.
            if (e.Real is TreeViewItem tri)
            {
                DumpTreeItems(tri, stringBuilder, depth, 0);
                return;
            }
            if (e.IsTable() && ! (e.Real is TreeView) && ! (e.Real is TabControl))
            {
                DumpTable(e, stringBuilder);
            }
            else if (depth != _maxDepth && e.IsContainer())
            {
                foreach (var ch in e.GetChildren())
                    Scrape(ch, stringBuilder, depth + 1, presetVisibility);
            }
            else
            {
                string txt = TextScrapeUtils.GetText(e, new string[] { Attr.Text.Name, Attr.Content.Name, Attr.Header.Name });
                // When none of the attributes give text, a ComboBoxItem falls back to the text of
                // its bound data item.
                if (string.IsNullOrEmpty(txt) && e.Real is ComboBoxItem)
                    txt = TextScrapeUtils.GetTextFromItemBoundData(e);

                if (!string.IsNullOrEmpty(txt))
                    stringBuilder.AddSeparatorAndText(ControlSeparator, txt);
            }
        }
        /// <summary>
        /// Finds the inclusive row and column ranges first. With virtualization, the realized range
        /// comes from the element. Otherwise the range is 0 to count-1; for example, 3 rows and 2
        /// columns give rows 0..2 and columns 0..1. An empty table gives -1 and writes nothing.
        /// </summary>
        void DumpTable(IElement e, StringBuilder stringBuilder)
        {
            int minRowIdx = -1, maxRowIdx = -1, minColIdx = -1, maxColIdx = -1;
            if (e.HasEnabledVirtualization())
                e.GetTableRealizationInfo(out minRowIdx, out maxRowIdx, out minColIdx, out maxColIdx);
            else
            {
                minRowIdx = 0;
                minColIdx = 0;
                e.GetTableInfo(out maxRowIdx, out maxColIdx);
                --maxRowIdx;
                --maxColIdx;
            }

            if (minRowIdx == -1 || maxRowIdx == -1 || minColIdx == -1 || maxColIdx == -1)
                return;

            // Starts the table on its own line whenever text is already present.
            if (0 < stringBuilder.Length)
                stringBuilder.Append(ControlSeparator);

            // Writes the header line with only non-empty headers, separated by tabs. The line gets
            // a closing CRLF only if at least one header had text.
            bool needColumnTextSeperator = false;
            for (int i = minColIdx; i <= maxColIdx; i++)
            {
                var colHeader = e.GetTableColumnHeader(i);
                var cellText = _cellScraper.ScrapeObject(colHeader);
                if (!string.IsNullOrEmpty(cellText))
                {
                    if (needColumnTextSeperator)
                        stringBuilder.Append(CellSeparator);
                    stringBuilder.Append(cellText);
                    needColumnTextSeperator = true;
                }
            }
            if (needColumnTextSeperator)
                stringBuilder.Append(ControlSeparator);

            for (int j = minRowIdx; j <= maxRowIdx; j++)
            {
                needColumnTextSeperator = false;
                // Starting at minColIdx-1 puts the row header first in each line. For columns
                // 0..1, the loop reads index -1 as the row header, then cells 0 and 1. Empty cells
                // add no tab, so such a row has fewer fields.
                for (int i = minColIdx - 1; i <= maxColIdx; i++)
                {
                    var cell = i == minColIdx - 1 ? e.GetTableRowHeader(j) : e.GetTableCell(j, i);
                    var cellText = _cellScraper.ScrapeObject(cell);
                    if (!string.IsNullOrEmpty(cellText))
                    {
                        if (needColumnTextSeperator)
                            stringBuilder.Append(CellSeparator);
                        stringBuilder.Append(cellText);
                        needColumnTextSeperator = true;
                    }
                }
                // Every row ends with CRLF, even an empty one. The row count therefore equals the
                // line count, and a table always ends with a line break.
                stringBuilder.Append(ControlSeparator);
            }

        }

        /// <summary>
        /// Matches the exact runtime type only, so subclasses of TreeView do not count.
        /// </summary>
        static private bool IsTree(IElement e)
        {
            return e.Real.GetType() == typeof(System.Windows.Controls.TreeView);
        }

        static private bool IsTreeItem(IElement e)
        {
            return e.Real.GetType() == typeof(System.Windows.Controls.TreeViewItem);
        }

        /// <summary>
        /// The attribute names passed for tree items, with Header listed first.
        /// </summary>
        static string[] TreeViewItemAttrs = new string[] { Attr.Header.Name, Attr.Text.Name, Attr.Content.Name };

        /// <summary>
        /// Each level raises both depth and treeDepth by one, so either limit can stop the descent.
        /// Only expanded TreeViewItems are descended. The padding is one tab per tree level, so
        /// treeDepth 2 gives two tabs. An item with empty text at a level above 0 still writes its
        /// padding.
        /// </summary>
        void DumpTreeItems(object item, StringBuilder stringBuilder, int depth, int treeDepth)
        {
            if (item == null)
                return;
            if (_maxDepth < depth || _maxDepthForTreeViewControl < treeDepth)
                return;

            string padding = "";
            for (int i = 0; i < treeDepth; i++)
                padding += "\t";

            var tri = item as TreeViewItem;
            string txt = "";
            if (tri != null)
                txt = TextScrapeUtils.GetText(new UnlinkedElement(tri), TreeViewItemAttrs);
            else
                txt = _cellScraper.ScrapeObject(item);

            stringBuilder.AddSeparatorAndText(ControlSeparator, padding + txt);
            if (tri != null)
            {
                if (tri.IsExpanded)
                {
                    for (int i = 0; i < tri.Items.Count; i++)
                        DumpTreeItems(tri.Items[i], stringBuilder, depth + 1, treeDepth + 1);
                }
            }
        }

    }
}
