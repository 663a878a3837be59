using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UiPath.FromInterop.Constants;

namespace Search.Contracts.Public
{
    /// <summary>
    /// Called once per cell while a table is traversed; returning false stops the traversal.
    /// </summary>
    public delegate bool TableTraverseDelegate(int rowIdx, int colIdx, object cell);

    /// <summary>
    /// An element of a searched UI tree: its attributes, children and parent, and its table and
    /// tree views.
    /// </summary>
    public interface IElement : IEquatable<IElement>
    {
        object Real { get; }
        bool IsZero();

        bool GetAttributeValue(string name, out string value);
        bool GetAttributeValue(string name, out long value);
        bool SetAttributeValue(string name, string value);
        bool SetAttributeValue(string name, long value);
        bool IsNumberAttribute(string attrName);
        bool IsSelectorAttribute(string attrName);
        ReadOnlyCollection<string> GetPossibleAttributes();

        int GetChildrenCount();
        IElement[] GetChildren();
        IElement GetParent();

        bool IsTable();
        void GetTableInfo(out int rowCount, out int colCount);
        void GetTableRealizationInfo(out int minRowIdx, out int maxRowIdx, out int minColIdx, out int maxColIdx);
        string[] GetTableColumnHeaders();
        object GetTableColumnHeader(int colIdx);
        object GetTableRowHeader(int rowIdx);
        object GetTableCell(int rowIdx, int colIdx);
        void TraverseTable(int minRowIdx, int maxRowIdx, int minColIdx, int maxColIdx, TableTraverseDelegate callback);

        bool IsTree();
        List<TreeNode> GetTreeNodes();

        bool IsVisible();
        bool IsContainer();
        bool HasEnabledVirtualization();
        bool IsVirtual();
        bool IsPurposeFulfilled(UiElementPurpose purpose);
    }

    public static class ElementExtensions
    {
        /// <summary>A null reference and a zero element are both "null".</summary>
        public static bool IsNull(this IElement e)
        {
            return e == null || e.IsZero();
        }

        public static bool IsNonNull(this IElement e)
        {
            return !e.IsNull();
        }
    }
}
