/*
 * A custom control handler that claims types whose full name starts with one of two fixed
 * prefixes. It otherwise behaves like the default WPF handler. Every member except FromVisualHit,
 * OptimizeFromPoint and Handles forwards to AllControlHandlers.DefaultWpfHandler. Hit-testing is
 * replaced by a guided top-down walk from the root with tracing, and point optimisation returns
 * its input.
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
    class PhilipsControlHandler : ICustomControlHandler
    {
        /// <summary>
        /// Read on every call rather than stored, so each call uses whatever DefaultWpfHandler
        /// returns at that moment.
        /// </summary>
        private IControlHandler Default
        {
            get
            {
                return AllControlHandlers.DefaultWpfHandler;
            }
        }
        /// <summary>
        /// Replaces the default hit-test. The walk goes from root toward the hit object, following
        /// visualAncestors. The result comes from the guided walk and is not post-processed.
        /// </summary>
        public Element FromVisualHit(Element root, DependencyObject visualHit, List<DependencyObject> visualAncestors)
        {
            var functionName = "PhilipsControlHandler.FromVisualHit";
            var context = new Logger.Context(functionName, true);
            // The message reads root.Elem, so root must be non-null before the search begins.
            context.Trace("Root: " + Utility.GetDebuggingControlType(root.Elem) + ", VisualHit: " + Utility.GetDebuggingControlType(visualHit));

            Element ret = WpfTree.FromVisualHit_GuidedTopDown(root, visualHit, visualAncestors);

            context.End();

            return ret;
        }

        /// <summary>
        /// The element found for a point is kept exactly as given, with no further refinement.
        /// </summary>
        public Element OptimizeFromPoint(Element target)
        {
            return target;
        }

        /// <summary>
        /// Tree navigation, tables, trees and attributes all match the default handler, so only the
        /// hit-test entry differs for the matched types.
        /// </summary>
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
        /// The type name is compared case-sensitively with String.StartsWith, which uses the
        /// current culture. A type whose name carries either prefix is claimed.
        /// </summary>
        public bool Handles(Type customParentType)
        {
            var customParentTypeName = customParentType.FullName;
            return customParentTypeName.StartsWith("Philips.Platform.") || customParentTypeName.StartsWith("PieMedicalImaging.");
        }

        public bool HasEnabledVirtualization(Element e)
        {
            return Default.HasEnabledVirtualization(e);
        }

        /// <summary>
        /// Passes through the default's nullable answer, including null.
        /// </summary>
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
        /// The attribute tables come straight from the default handler, so the matched types expose
        /// the same attributes as plain WPF controls.
        /// </summary>
        public Dictionary<string, GetNumberAttrDelegate> Dictionary_GetNumberAttrs()
        {
            return Default.Dictionary_GetNumberAttrs();
        }

        public Dictionary<string, GetStringAttrDelegate> Dictionary_GetStringAttrs()
        {
            return Default.Dictionary_GetStringAttrs();
        }

        public Dictionary<string, SetNumberAttrDelegate> Dictionary_SetNumberAttrs()
        {
            return Default.Dictionary_SetNumberAttrs();
        }

        public Dictionary<string, SetStringAttrDelegate> Dictionary_SetStringAttrs()
        {
            return Default.Dictionary_SetStringAttrs();
        }
    }
}
