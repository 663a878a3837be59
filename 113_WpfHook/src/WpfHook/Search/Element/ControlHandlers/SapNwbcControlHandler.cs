/*
 * A custom control handler for types whose full name starts with one fixed prefix. Hit-testing,
 * point optimisation, navigation, tables and trees are all forwarded to
 * AllControlHandlers.DefaultWpfHandler. Its attribute tables are its own: number reads for Col and
 * Row map to getters that always yield null with doFallback false. String reads and all writes get
 * empty tables. Each table is a new dictionary on every call.
 */
using Search.Contracts.Public;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Search.Contracts.Internal;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using WpfHook.Search;
using WpfHook.Search.Element.Attributes;
using WpfHook.Search.Element.SpecificControlHelpers;
using System.Windows.Automation;
using WpfHook.Search.Element;
using UiPath.FromPortable.Attributes;
using UiPath.FromInterop.Constants;
using WpfHook.WpfHook;

namespace WpfHook.Search.Element.ControlHandlers
{
    class SapNwbcControlHandler : ICustomControlHandler
    {
        /// <summary>
        /// Read on every call, so changes to DefaultWpfHandler take effect immediately.
        /// </summary>
        private IControlHandler Default
        {
            get
            {
                return AllControlHandlers.DefaultWpfHandler;
            }
        }
        public Element FromVisualHit(Element root, DependencyObject visualHit, List<DependencyObject> visualAncestors)
        {
            return Default.FromVisualHit(root, visualHit, visualAncestors);
        }

        public Element OptimizeFromPoint(Element target)
        {
            return Default.OptimizeFromPoint(target);
        }

        public Element[] GetChildren(Element e)
        {
            return Default.GetChildren(e);
        }

        public int GetChildrenCount(Element e)
        {
            return Default.GetChildrenCount(e);
        }

        public Element GetParent(Element e)
        {
            return Default.GetParent(e);
        }

        public object GetTableCell(Element e, int rowIdx, int colIdx)
        {
            return Default.GetTableCell(e, rowIdx, colIdx);
        }

        public object GetTableColumnHeader(Element e, int colIdx)
        {
            return Default.GetTableColumnHeader(e, colIdx);
        }

        public string[] GetTableColumnHeaders(Element e)
        {
            return Default.GetTableColumnHeaders(e);
        }

        public void GetTableInfo(Element e, out int rowCount, out int colCount)
        {
            Default.GetTableInfo(e, out rowCount, out colCount);
        }

        public void GetTableRealizationInfo(Element e, out int minRowIdx, out int maxRowIdx, out int minColIdx, out int maxColIdx)
        {
            Default.GetTableRealizationInfo(e, out minRowIdx, out maxRowIdx, out minColIdx, out maxColIdx);
        }

        public object GetTableRowHeader(Element e, int rowIdx)
        {
            return Default.GetTableRowHeader(e, rowIdx);
        }

        public List<TreeNode> GetTreeNodes(Element e)
        {
            return Default.GetTreeNodes(e);
        }

        /// <summary>
        /// The comparison is case-sensitive and culture-sensitive, and the prefix has no trailing
        /// dot. Any full name that begins with those characters is claimed.
        /// </summary>
        public bool Handles(Type customParentType)
        {
            var customParentTypeName = customParentType.FullName;
            return customParentTypeName.StartsWith("com.sap.nw.nwbc");
        }

        public bool HasEnabledVirtualization(Element e)
        {
            return Default.HasEnabledVirtualization(e);
        }

        public bool? IsPurposeFulfilled(Element elem, UiElementPurpose purpose)
        {
            return Default.IsPurposeFulfilled(elem, purpose);
        }

        public bool IsTable(Element e)
        {
            return Default.IsTable(e);
        }

        public bool IsTree(Element e)
        {
            return Default.IsTree(e);
        }

        public void TraverseTable(Element e, int minRowIdx, int maxRowIdx, int minColIdx, int maxColIdx, TableTraverseDelegate callback)
        {
            Default.TraverseTable(e, minRowIdx, maxRowIdx, minColIdx, maxColIdx, callback);
        }

        /// <summary>
        /// Only Col and Row are listed. The default handler's number attributes are not merged in,
        /// so no other number attribute is offered for these types.
        /// </summary>
        public Dictionary<string, GetNumberAttrDelegate> Dictionary_GetNumberAttrs()
        {
            return new Dictionary<string, GetNumberAttrDelegate>() {
                { Attr.Col.Name , NumberAttr_Col },
                { Attr.Row.Name ,NumberAttr_Row }
            };
        }

        /// <summary>
        /// An empty table, so no string attribute is read through this handler. A new instance is
        /// built on each call, so a caller that modifies it does not affect later calls.
        /// </summary>
        public Dictionary<string, GetStringAttrDelegate> Dictionary_GetStringAttrs()
        {
            return new Dictionary<string, GetStringAttrDelegate>() {
            };
        }

        /// <summary>
        /// Empty, so no number attribute can be written through this handler.
        /// </summary>
        public Dictionary<string, SetNumberAttrDelegate> Dictionary_SetNumberAttrs()
        {
            return new Dictionary<string, SetNumberAttrDelegate>() {
            };
        }

        /// <summary>
        /// Empty, so no string attribute can be written through this handler.
        /// </summary>
        public Dictionary<string, SetStringAttrDelegate> Dictionary_SetStringAttrs()
        {
            return new Dictionary<string, SetStringAttrDelegate>() {
            };
        }
        /// <summary>
        /// Ignores the element and always yields null with doFallback false, for any element.
        /// </summary>
        public static int? NumberAttr_Col(Element e, out bool doFallback)
        {
            doFallback = false;
            return null;
        }
        /// <summary>
        /// Behaves the same as NumberAttr_Col: always null with doFallback false.
        /// </summary>
        public static int? NumberAttr_Row(Element e, out bool doFallback)
        {
            doFallback = false;
            return null;
        }


    }
}
