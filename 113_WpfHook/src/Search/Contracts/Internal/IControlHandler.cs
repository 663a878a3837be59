using System;
using System.Collections.Generic;
using System.Windows;
using Search.Contracts.Public;
using UiPath.FromInterop.Constants;
using WpfHook.Search.Element;
using WpfHook.Search.Element.Attributes;

namespace Search.Contracts.Internal
{
    /// <summary>
    /// How the elements of one kind of control are found, walked and read.
    /// </summary>
    interface IControlHandler
    {
        Element FromVisualHit(Element root, DependencyObject visualHit, List<DependencyObject> visualAncestors);
        Element OptimizeFromPoint(Element target);

        Element[] GetChildren(Element e);
        int GetChildrenCount(Element e);
        Element GetParent(Element e);

        bool IsTable(Element e);
        void GetTableInfo(Element e, out int rowCount, out int colCount);
        void GetTableRealizationInfo(Element e, out int minRowIdx, out int maxRowIdx, out int minColIdx, out int maxColIdx);
        string[] GetTableColumnHeaders(Element e);
        object GetTableColumnHeader(Element e, int colIdx);
        object GetTableRowHeader(Element e, int rowIdx);
        object GetTableCell(Element e, int rowIdx, int colIdx);
        void TraverseTable(Element e, int minRowIdx, int maxRowIdx, int minColIdx, int maxColIdx, TableTraverseDelegate callback);

        bool IsTree(Element e);
        List<TreeNode> GetTreeNodes(Element e);

        bool HasEnabledVirtualization(Element e);
        /// <summary>Null when the handler has no opinion.</summary>
        bool? IsPurposeFulfilled(Element elem, UiElementPurpose purpose);

        Dictionary<string, GetNumberAttrDelegate> Dictionary_GetNumberAttrs();
        Dictionary<string, GetStringAttrDelegate> Dictionary_GetStringAttrs();
        Dictionary<string, SetNumberAttrDelegate> Dictionary_SetNumberAttrs();
        Dictionary<string, SetStringAttrDelegate> Dictionary_SetStringAttrs();
    }

    /// <summary>
    /// A handler for controls below a custom parent control of the types it handles.
    /// </summary>
    interface ICustomControlHandler : IControlHandler
    {
        bool Handles(Type customParentType);
    }
}
