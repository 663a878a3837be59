using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Search.Contracts.Internal;
using Search.Contracts.Public;
using UiPath.FromInterop.Constants;
using UiPath.FromPortable.Attributes;
using WpfHook.Search.Element.Attributes;

namespace WpfHook.Search.Element
{
    /// <summary>
    /// An element of the WPF tree as the search sees it. Everything it answers comes from its
    /// control handler: the custom handler of its custom parents when it has them, else the default
    /// WPF handler. An element with no DependencyObject but a data item is virtual (an item whose
    /// container is not realised); with neither it is zero.
    /// </summary>
    class Element : IElement
    {
        public Element(DependencyObject elem) : this(elem, null, null, null) { }

        public Element(DependencyObject elem, DependencyObject[] customParents, object item, Element parent)
        {
            Elem = elem;
            CustomParents = customParents;
            Item = item;
            VirtualParent = parent;
        }

        public DependencyObject Elem { get; }
        /// <summary>The custom-handled controls above this element, outermost first.</summary>
        public DependencyObject[] CustomParents { get; }
        /// <summary>The data item of a virtual element.</summary>
        public object Item { get; }
        /// <summary>The parent given at creation; it wins over the tree's parent.</summary>
        public Element VirtualParent { get; }

        internal IControlHandler Handler
        {
            get
            {
                if (CustomParents != null && CustomParents.Length != 0)
                    return (IControlHandler)AllControlHandlers.CustomControlHandler_ForDependencyObject(CustomParents[CustomParents.Length - 1])
                        ?? AllControlHandlers.DefaultWpfHandler;
                return AllControlHandlers.DefaultWpfHandler;
            }
        }

        public object Real { get { return (object)Elem ?? Item; } }
        public bool IsZero() { return Elem == null && Item == null; }
        public bool IsVirtual() { return Elem == null && Item != null; }

        #region attributes
        // The handler's own table first; an attribute it lacks, or one whose reader asks for the
        // fallback, goes to the default WPF handler.
        IEnumerable<IControlHandler> Handlers()
        {
            var h = Handler;
            yield return h;
            if (h != AllControlHandlers.DefaultWpfHandler)
                yield return AllControlHandlers.DefaultWpfHandler;
        }

        public bool GetAttributeValue(string name, out string value)
        {
            value = null;
            foreach (var handler in Handlers())
            {
                if (handler.Dictionary_GetStringAttrs().TryGetValue(name, out var get))
                {
                    value = get(this, out bool doFallback);
                    if (!doFallback)
                        return value != null;
                }
            }
            value = null;
            return false;
        }

        public bool GetAttributeValue(string name, out long value)
        {
            foreach (var handler in Handlers())
            {
                if (handler.Dictionary_GetNumberAttrs().TryGetValue(name, out var get))
                {
                    int? v = get(this, out bool doFallback);
                    if (!doFallback)
                    {
                        value = v ?? -1;
                        return v != null;
                    }
                }
            }
            value = -1;
            return false;
        }

        public bool SetAttributeValue(string name, string value)
        {
            foreach (var handler in Handlers())
            {
                if (handler.Dictionary_SetStringAttrs().TryGetValue(name, out var set))
                {
                    bool ok = set(this, value, out bool doFallback);
                    if (!doFallback)
                        return ok;
                }
            }
            return false;
        }

        public bool SetAttributeValue(string name, long value)
        {
            foreach (var handler in Handlers())
            {
                if (handler.Dictionary_SetNumberAttrs().TryGetValue(name, out var set))
                {
                    bool ok = set(this, value, out bool doFallback);
                    if (!doFallback)
                        return ok;
                }
            }
            return false;
        }

        public bool IsNumberAttribute(string attrName)
        {
            return Handlers().Any(h => h.Dictionary_GetNumberAttrs().ContainsKey(attrName));
        }

        public bool IsSelectorAttribute(string attrName)
        {
            return Attr.All.Any(a => a.Name == attrName && a.IsSelectorAttribute);
        }

        public ReadOnlyCollection<string> GetPossibleAttributes()
        {
            var names = new List<string>();
            foreach (var h in Handlers())
                names.AddRange(h.Dictionary_GetStringAttrs().Keys.Concat(h.Dictionary_GetNumberAttrs().Keys));
            return names.Distinct().ToList().AsReadOnly();
        }
        #endregion

        #region tree
        public int GetChildrenCount() { return Handler.GetChildrenCount(this); }
        public Element[] GetChildren() { return Handler.GetChildren(this); }
        IElement[] IElement.GetChildren() { return GetChildren(); }
        public Element GetParent() { return VirtualParent ?? Handler.GetParent(this); }
        IElement IElement.GetParent() { return GetParent(); }
        #endregion

        #region table
        public bool IsTable() { return Handler.IsTable(this); }
        public void GetTableInfo(out int rowCount, out int colCount) { Handler.GetTableInfo(this, out rowCount, out colCount); }
        public void GetTableRealizationInfo(out int minRowIdx, out int maxRowIdx, out int minColIdx, out int maxColIdx)
        {
            Handler.GetTableRealizationInfo(this, out minRowIdx, out maxRowIdx, out minColIdx, out maxColIdx);
        }
        public string[] GetTableColumnHeaders() { return Handler.GetTableColumnHeaders(this); }
        public object GetTableColumnHeader(int colIdx) { return Handler.GetTableColumnHeader(this, colIdx); }
        public object GetTableRowHeader(int rowIdx) { return Handler.GetTableRowHeader(this, rowIdx); }
        public object GetTableCell(int rowIdx, int colIdx) { return Handler.GetTableCell(this, rowIdx, colIdx); }
        public void TraverseTable(int minRowIdx, int maxRowIdx, int minColIdx, int maxColIdx, TableTraverseDelegate callback)
        {
            Handler.TraverseTable(this, minRowIdx, maxRowIdx, minColIdx, maxColIdx, callback);
        }
        #endregion

        public bool IsTree() { return Handler.IsTree(this); }
        public List<TreeNode> GetTreeNodes() { return Handler.GetTreeNodes(this); }

        public bool IsVisible()
        {
            var uie = Elem as UIElement;
            return uie != null && uie.IsVisible;
        }

        /// <summary>
        /// An element with children whose text is not its own: text boxes and text blocks read
        /// their text themselves.
        /// </summary>
        public bool IsContainer()
        {
            if (Elem is System.Windows.Controls.Primitives.TextBoxBase || Elem is System.Windows.Controls.TextBlock || Elem is System.Windows.Controls.PasswordBox)
                return false;
            return 0 < GetChildrenCount();
        }

        public bool HasEnabledVirtualization() { return Handler.HasEnabledVirtualization(this); }

        public bool IsPurposeFulfilled(UiElementPurpose purpose)
        {
            return Handler.IsPurposeFulfilled(this, purpose) ?? false;
        }

        public bool Equals(IElement other)
        {
            var o = other as Element;
            if (o == null)
                return false;
            return Equals(Real, o.Real);
        }

        public override bool Equals(object obj) { return Equals(obj as IElement); }
        public override int GetHashCode() { return Real == null ? 0 : Real.GetHashCode(); }
    }
}
