using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Search.Contracts.Internal;
using Search.Contracts.Public;
using UiPath.FromInterop.Constants;
using UiPath.FromPortable.Attributes;
using WpfHook.EventSimulator;
using WpfHook.EventSimulator.Internals;
using WpfHook.Search.Element.Attributes;
using WpfHook.Search.Element.SpecificControlHelpers;

namespace WpfHook.Search.Element.ControlHandlers
{
    /// <summary>
    /// The default handler: elements are the objects of the visual tree (the logical tree for
    /// objects that are no visuals); data grids and grid views are tables, tree views are trees.
    /// </summary>
    class WpfControlHandler : IControlHandler
    {
        /// <summary>
        /// The element of the hit: the hit itself, moved up to the control whose template it is
        /// part of.
        /// </summary>
        public Element FromVisualHit(Element root, DependencyObject visualHit, List<DependencyObject> visualAncestors)
        {
            if (visualHit == null)
                return root;
            return OptimizeFromPoint(new Element(visualHit, root?.CustomParents, null, null));
        }

        public Element OptimizeFromPoint(Element target)
        {
            var d = target.Elem;
            var fe = d as FrameworkElement;
            while (fe != null && fe.TemplatedParent is Control templated)
            {
                d = templated;
                fe = templated;
            }
            return d == target.Elem ? target : new Element(d, target.CustomParents, null, null);
        }

        public Element[] GetChildren(Element e)
        {
            return Tree.GetChildren(e.Elem).Select(c => new Element(c, e.CustomParents, null, null)).ToArray();
        }

        public int GetChildrenCount(Element e)
        {
            return Tree.GetChildren(e.Elem).Count;
        }

        public Element GetParent(Element e)
        {
            var parent = Tree.GetParent(e.Elem);
            return parent == null ? null : new Element(parent, e.CustomParents, null, null);
        }

        #region table
        static DataGrid AsDataGrid(Element e) { return e.Elem as DataGrid; }

        static GridView AsGridView(Element e) { return (e.Elem as ListView)?.View as GridView; }

        public bool IsTable(Element e)
        {
            return AsDataGrid(e) != null || AsGridView(e) != null;
        }

        static IList Rows(Element e)
        {
            var grid = AsDataGrid(e);
            if (grid != null)
                return grid.Items.Cast<object>().Where(i => i != CollectionView.NewItemPlaceholder).ToList();
            if (AsGridView(e) != null)
                return ((ListView)e.Elem).Items.Cast<object>().ToList();
            return new object[0];
        }

        static int ColumnCount(Element e)
        {
            var grid = AsDataGrid(e);
            if (grid != null)
                return grid.Columns.Count;
            var view = AsGridView(e);
            return view == null ? 0 : view.Columns.Count;
        }

        public void GetTableInfo(Element e, out int rowCount, out int colCount)
        {
            rowCount = IsTable(e) ? Rows(e).Count : 0;
            colCount = ColumnCount(e);
        }

        /// <summary>
        /// The rows whose containers exist and every column; -1 everywhere when no row is realised.
        /// </summary>
        public void GetTableRealizationInfo(Element e, out int minRowIdx, out int maxRowIdx, out int minColIdx, out int maxColIdx)
        {
            minRowIdx = maxRowIdx = minColIdx = maxColIdx = -1;
            var items = e.Elem as ItemsControl;
            if (items == null || !IsTable(e))
                return;
            int rows = Rows(e).Count;
            for (int i = 0; i < rows; i++)
            {
                if (items.ItemContainerGenerator.ContainerFromIndex(i) == null)
                    continue;
                if (minRowIdx == -1)
                    minRowIdx = i;
                maxRowIdx = i;
            }
            int cols = ColumnCount(e);
            if (minRowIdx == -1 || cols == 0)
            {
                minRowIdx = maxRowIdx = -1;
                return;
            }
            minColIdx = 0;
            maxColIdx = cols - 1;
        }

        public string[] GetTableColumnHeaders(Element e)
        {
            int cols = ColumnCount(e);
            var ret = new string[cols];
            for (int i = 0; i < cols; i++)
                ret[i] = GetTableColumnHeader(e, i)?.ToString();
            return ret;
        }

        public object GetTableColumnHeader(Element e, int colIdx)
        {
            if (colIdx < 0 || ColumnCount(e) <= colIdx)
                return null;
            var grid = AsDataGrid(e);
            if (grid != null)
                return grid.Columns[colIdx].Header;
            return AsGridView(e).Columns[colIdx].Header;
        }

        public object GetTableRowHeader(Element e, int rowIdx)
        {
            var grid = AsDataGrid(e);
            if (grid == null || rowIdx < 0 || Rows(e).Count <= rowIdx)
                return null;
            return (grid.ItemContainerGenerator.ContainerFromIndex(rowIdx) as DataGridRow)?.Header;
        }

        /// <summary>
        /// The value that the cell shows: what its column's binding reads from the row's item, else
        /// the content of its realised cell.
        /// </summary>
        public object GetTableCell(Element e, int rowIdx, int colIdx)
        {
            var rows = Rows(e);
            if (rowIdx < 0 || rows.Count <= rowIdx || colIdx < 0 || ColumnCount(e) <= colIdx)
                return null;
            object item = rows[rowIdx];
            var grid = AsDataGrid(e);
            if (grid != null)
            {
                var column = grid.Columns[colIdx];
                if (column is DataGridBoundColumn bound && bound.Binding is Binding b)
                    return ReadPath(item, b.Path?.Path);
                var content = column.GetCellContent(item);
                return CellContentValue(content);
            }
            var gridColumn = AsGridView(e).Columns[colIdx];
            if (gridColumn.DisplayMemberBinding is Binding db)
                return ReadPath(item, db.Path?.Path);
            return item;
        }

        static object CellContentValue(FrameworkElement content)
        {
            switch (content)
            {
                case null: return null;
                case TextBlock tb: return tb.Text;
                case TextBox tx: return tx.Text;
                case ToggleButton toggle: return toggle.IsChecked;
                case ContentPresenter cp: return cp.Content;
                case ContentControl cc: return cc.Content;
                default: return content.DataContext;
            }
        }

        /// <summary>A dotted property path read from an object; an empty path is the object.</summary>
        static object ReadPath(object obj, string path)
        {
            if (string.IsNullOrEmpty(path) || path == ".")
                return obj;
            foreach (var name in path.Split('.'))
            {
                if (obj == null)
                    return null;
                var prop = obj.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                if (prop == null)
                    return null;
                obj = prop.GetValue(obj, null);
            }
            return obj;
        }

        public void TraverseTable(Element e, int minRowIdx, int maxRowIdx, int minColIdx, int maxColIdx, TableTraverseDelegate callback)
        {
            for (int row = minRowIdx; row <= maxRowIdx; row++)
                for (int col = minColIdx; col <= maxColIdx; col++)
                    if (!callback(row, col, GetTableCell(e, row, col)))
                        return;
        }
        #endregion

        #region tree
        public bool IsTree(Element e)
        {
            return e.Elem is TreeView;
        }

        public List<TreeNode> GetTreeNodes(Element e)
        {
            var ret = new List<TreeNode>();
            var tree = e.Elem as TreeView;
            if (tree != null)
                AddTreeNodes(tree, ret);
            return ret;
        }

        static void AddTreeNodes(ItemsControl parent, List<TreeNode> nodes)
        {
            foreach (var item in parent.Items)
            {
                var container = item as TreeViewItem ?? parent.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                var node = new TreeNode
                {
                    Text = (container != null && !(container.Header is UIElement) ? container.Header : item)?.ToString(),
                    IsExpanded = container != null && container.IsExpanded,
                };
                if (node.IsExpanded)
                    AddTreeNodes(container, node.Children);
                nodes.Add(node);
            }
        }
        #endregion

        public bool HasEnabledVirtualization(Element e)
        {
            return e.Elem is ItemsControl && VirtualizingPanel.GetIsVirtualizing(e.Elem);
        }

        public bool? IsPurposeFulfilled(Element elem, UiElementPurpose purpose)
        {
            switch (purpose)
            {
                case UiElementPurpose.Check:
                    return new CheckSimulator(elem).CanSimulate;
                case UiElementPurpose.DataScrape:
                    return IsTable(elem);
                case UiElementPurpose.SelectItem:
                    return elem.Elem is Selector;
                case UiElementPurpose.WriteText:
                    return elem.Elem is TextBoxBase || elem.Elem is PasswordBox;
                default:
                    return null;
            }
        }

        #region attributes
        public Dictionary<string, GetNumberAttrDelegate> Dictionary_GetNumberAttrs()
        {
            return new Dictionary<string, GetNumberAttrDelegate>
            {
                { Attr.Col.Name, NumberAttr_Col },
                { Attr.Row.Name, NumberAttr_Row },
            };
        }

        public Dictionary<string, GetStringAttrDelegate> Dictionary_GetStringAttrs()
        {
            return new Dictionary<string, GetStringAttrDelegate>
            {
                { Attr.Text.Name, StringAttr_Text },
                { Attr.Content.Name, StringAttr_Content },
                { Attr.Header.Name, StringAttr_Header },
            };
        }

        public Dictionary<string, SetNumberAttrDelegate> Dictionary_SetNumberAttrs()
        {
            return new Dictionary<string, SetNumberAttrDelegate>();
        }

        public Dictionary<string, SetStringAttrDelegate> Dictionary_SetStringAttrs()
        {
            return new Dictionary<string, SetStringAttrDelegate>
            {
                { Attr.Text.Name, SetStringAttr_Text },
            };
        }

        /// <summary>The column of a data grid cell, else of a child of a Grid.</summary>
        static int? NumberAttr_Col(Element e, out bool doFallback)
        {
            doFallback = false;
            if (e.Elem is DataGridCell cell)
                return cell.Column?.DisplayIndex;
            if (e.Elem is UIElement uie && Tree.GetParent(uie) is Grid)
                return Grid.GetColumn(uie);
            return null;
        }

        /// <summary>The row of a data grid row, else of a child of a Grid.</summary>
        static int? NumberAttr_Row(Element e, out bool doFallback)
        {
            doFallback = false;
            if (e.Elem is DataGridRow row)
                return row.GetIndex();
            if (e.Elem is UIElement uie && Tree.GetParent(uie) is Grid)
                return Grid.GetRow(uie);
            return null;
        }

        static string StringAttr_Text(Element e, out bool doFallback)
        {
            doFallback = false;
            switch (e.Elem)
            {
                case TextBox tb: return tb.Text;
                case TextBlock tb: return tb.Text;
                case ComboBox cb: return cb.Text;
                case RichTextBox rtb: return new System.Windows.Documents.TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd).Text;
                default: return null;
            }
        }

        static string StringAttr_Content(Element e, out bool doFallback)
        {
            doFallback = false;
            var content = (e.Elem as ContentControl)?.Content ?? (e.Elem as ContentPresenter)?.Content;
            return content is UIElement ? null : content?.ToString();
        }

        static string StringAttr_Header(Element e, out bool doFallback)
        {
            doFallback = false;
            var header = (e.Elem as HeaderedContentControl)?.Header ?? (e.Elem as HeaderedItemsControl)?.Header;
            return header is UIElement ? null : header?.ToString();
        }

        static bool SetStringAttr_Text(Element e, string value, out bool doFallback)
        {
            doFallback = false;
            var sim = Simulator_ForWriteText(e);
            if (sim != null)
                return sim.DoWriteText(value, false);
            if (e.Elem is TextBox tb && !tb.IsReadOnly)
            {
                tb.Text = value;
                return true;
            }
            return false;
        }

        static Simulator Simulator_ForWriteText(Element e)
        {
            return SimulatorFinder.Find(e, SimulatorFinder.EventType.WriteText, null, SimulatorType.Any);
        }
        #endregion
    }
}
