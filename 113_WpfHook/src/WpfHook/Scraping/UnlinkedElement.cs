/*
 * Wraps a DependencyObject as an IElement rooted at that object, the way FullTextScraper reads a
 * TreeViewItem through the IElement interface. Every member checks IsZero first and returns an
 * empty or neutral value. Otherwise the call is forwarded to the inner Element. GetParent returns
 * null at the wrapped object, so upward walks stop there. Equality compares inner Element values,
 * and any two zero wrappers are equal.
 */
using Search.Contracts.Public;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using UiPath.FromInterop.Constants;
using WpfHook.Search.Element;

namespace WpfHook.Scraping
{
    class UnlinkedElement : IElement, IEquatable<UnlinkedElement>
    {
        /// <summary>
        /// When AllControlHandlers finds a custom handler for the object, the object is also passed
        /// as a one-element array in Element's second argument. Otherwise that argument is null.
        /// </summary>
        public UnlinkedElement (DependencyObject unlinkedRoot)
        {
            UnlinkedRoot = unlinkedRoot;

            // Make a virtual element.

            if (AllControlHandlers.CustomControlHandler_ForDependencyObject(unlinkedRoot) != null) // Control handler needed. Typically virtual element.
                Element = new Element(unlinkedRoot, new DependencyObject[] { unlinkedRoot }, null, null);
            else
                Element = new Element(unlinkedRoot, null, null, null);
        }
        /// <summary>
        /// Set only by the constructors. A null root makes the wrapper zero for every member.
        /// </summary>
        private DependencyObject UnlinkedRoot { get; set; }
        private Element Element { get; set; }

        /// <summary>
        /// Wraps an already built Element without consulting the control handlers.
        /// </summary>
        private UnlinkedElement(DependencyObject unlinkedRoot, Element element)
        {
            UnlinkedRoot = unlinkedRoot;
            Element = element;
        }

        #region IElement
        public object Real
        {
            get
            {
                if (IsZero())
                    return null;
                return Element.Real;
            }
        }

        /// <summary>
        /// The wrapper is zero when the root is missing, the Element is missing, or the Element
        /// reports itself zero.
        /// </summary>
        public bool IsZero()
        {
            return UnlinkedRoot == null || Element == null || Element.IsZero();
        }

        public bool GetAttributeValue(string name, out string value)
        {
            // A failed read on a zero wrapper gives null here and -1 in the number overload, with
            // false in both cases.
            if(IsZero())
            {
                value = null;
                return false;
            }
            return Element.GetAttributeValue(name, out value);
        }
        public bool GetAttributeValue(string name, out long value)
        {
            if (IsZero())
            {
                value = -1;
                return false;
            }
            return Element.GetAttributeValue(name, out value);
        }

        /// <summary>
        /// A write to a zero wrapper returns false and changes nothing.
        /// </summary>
        public bool SetAttributeValue(string name, string value)
        {
            if (IsZero())
            {
                return false;
            }
            return Element.SetAttributeValue(name, value);
        }
        public bool SetAttributeValue(string name, long value)
        {
            if (IsZero())
            {
                return false;
            }
            return Element.SetAttributeValue(name, value);
        }

        public bool IsNumberAttribute(string attrName)
        {
            if (IsZero())
                return false;
            return Element.IsNumberAttribute(attrName);
        }
        public bool IsSelectorAttribute(string attrName)
        {
            if (IsZero())
                return false;
            return Element.IsSelectorAttribute(attrName);

        }

        public ReadOnlyCollection<string> GetPossibleAttributes()
        {
            if (IsZero())
                return Array.AsReadOnly(new string[0]);
            return Element.GetPossibleAttributes();

        }

        public int GetChildrenCount()
        {
            if (IsZero())
                return 0;
            return Element.GetChildrenCount();

        }

        public IElement[] GetChildren()
        {
            if (IsZero())
                return new IElement[0];
            return Element.GetChildren();

        }
        public IElement GetParent()
        {
            if (IsZero())
                return null;
            // The check compares references. When the wrapped element is the root, no parent is
            // reported, even if the control has one.
            if (Element.Elem == UnlinkedRoot)
                return null;
            return Element.GetParent();

        }
        public bool IsTable()
        {
            if (IsZero())
                return false;
            return Element.IsTable();

        }

        /// <summary>
        /// A zero wrapper reports 0 by 0. DumpTable turns that into -1 bounds and writes nothing.
        /// </summary>
        public void GetTableInfo(out int rowCount, out int colCount)
        {
            if (IsZero())
            {
                rowCount = 0; colCount = 0;
                return;
            }
            Element.GetTableInfo(out rowCount, out colCount);

        }
        /// <summary>
        /// All -1 bounds on a zero wrapper make DumpTable return without output.
        /// </summary>
        public void GetTableRealizationInfo(out int minRowIdx, out int maxRowIdx, out int minColIdx, out int maxColIdx)
        {
            if (IsZero())
            {
                minRowIdx = -1;
                maxRowIdx = -1;
                minColIdx = -1;
                maxColIdx = -1;
                return;
            }
            Element.GetTableRealizationInfo(out minRowIdx, out maxRowIdx, out minColIdx, out maxColIdx);

        }
        public string[] GetTableColumnHeaders()
        {
            if (IsZero())
                return new string[0];
            return Element.GetTableColumnHeaders();

        }
        public object GetTableColumnHeader(int colIdx)
        {
            if (IsZero())
                return null;

            return Element.GetTableColumnHeader(colIdx);

        }
        public object GetTableRowHeader(int rowIdx)
        {
            if (IsZero())
                return null;

            return Element.GetTableRowHeader(rowIdx);

        }

        public object GetTableCell(int rowIdx, int colIdx)
        {
            if (IsZero())
                return null;

            return Element.GetTableCell(rowIdx, colIdx);

        }
        public void TraverseTable(int minRowIdx, int maxRowIdx, int minColIdx, int maxColIdx, TableTraverseDelegate callback)
        {
            if (IsZero())
                return;

            Element.TraverseTable(minRowIdx, maxRowIdx, minColIdx, maxColIdx, callback);

        }

        public bool IsTree()
        {
            if (IsZero())
                return false;
            return Element.IsTree();

        }

        public List<TreeNode> GetTreeNodes()
        {
            if (IsZero())
                return new List<TreeNode>();
            return Element.GetTreeNodes();

        }

        public bool IsVisible()
        {
            if (IsZero())
                return false;
            return Element.IsVisible();

        }
        public bool IsContainer()
        {
            if (IsZero())
                return false;
            return Element.IsContainer();

        }

        public bool HasEnabledVirtualization()
        {
            if (IsZero())
                return false;
            return Element.HasEnabledVirtualization();

        }
        public bool IsVirtual()
        {
            if (IsZero())
                return false;
            return Element.IsVirtual();

        }

        public bool IsPurposeFulfilled(UiElementPurpose purpose)
        {
            if (IsZero())
                return false;
            return Element.IsPurposeFulfilled(purpose);

        }

        /// <summary>
        /// Uses `as`, so any IElement that is not an UnlinkedElement arrives as null. A zero
        /// wrapper therefore equals every such element, and a non-zero wrapper equals none.
        /// </summary>
        public bool Equals(IElement other)
        {
            return Equals(other as UnlinkedElement);
        }

        #endregion

        #region IEquatable<UnlinkedElement>
        /// <summary>
        /// Trace: when this wrapper is zero and other is null or zero, the result is true. When
        /// only one side is zero, the result is false. Otherwise the inner Elements are compared
        /// with ==.
        /// </summary>
        public bool Equals(UnlinkedElement other)
        {
            if (IsZero())
            {
                if (other == null || other.IsZero())
                    return true;
            }
            if (IsZero() || other == null || other.IsZero())
                return false;
            return Element == other.Element;
        }
        #endregion
    }
}
