/*
 * Keeps a selector being edited, with two lazily cached views of it: a compact encoded string, and
 * its tag attributes grouped by value text, minus idx, role, up and tag. Assigning a different
 * Selector clears both caches and raises OnSelectorChanged. ChangeValues and ChangeActive edit the
 * cached attributes in place and report only a string change, so the grouping is kept. Setting a
 * hierarchy from a live element marks the model attached and raises OnLiveElement. AttachToElement
 * builds that hierarchy by repairing against an element, and ValidateLiveElement rechecks it
 * against the current tags before committing.
 */
namespace UiPath.Core.Activities.Design
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class EditingModel
    {
        #region Nested Type Declarations

        public delegate void LiveElementAttached(EditingModel em, bool isAttached);
        public delegate void SelectorAttributeRemoved(EditingModel em, string name);
        internal delegate void SelectorPropertyChanged(EditingModel em, SelectorChangeInfo info);

        public enum ValidationStatus
        {
            HierarchyAndTagNumberMismatch,
            Ok,
            Invalid,
            InvalidLiveElement,
        }
        
        /// <summary>
        /// Tells listeners which caches a change cleared: StringChanged for the serialized text,
        /// ValuesChanged for the attribute grouping.
        /// </summary>
        internal class SelectorChangeInfo
        {
            #region Properties

            public bool StringChanged { get; private set; }
            public bool ValuesChanged { get; private set; }


            #endregion

            #region Construction

            internal SelectorChangeInfo(bool stringChanged = false, bool valuesChanged = false)
            {
                this.StringChanged = stringChanged;
                this.ValuesChanged = valuesChanged;
            }


            #endregion
        }

        #endregion

        #region Members

        /// <summary>
        /// While false, the next read of Attributes rebuilds _attributes from the current selector.
        /// </summary>
        private bool _areAttributesComputed;
        private Dictionary<string, List<SelectorAttribute>> _attributes;

        private bool _isSelectorStringComputed;
        private string _selectorString;

        private Selector _selector;

        private HierarchyElement[] _hierarchy;
        /// <summary>
        /// Attribute names kept out of the value grouping; filled once by the static constructor.
        /// </summary>
        private static HashSet<string> s_excludedAttributes;

        #endregion

        #region Properties

        protected Dictionary<string, List<SelectorAttribute>> Attributes
        {
            get
            {
                if (!_areAttributesComputed)
                {
                    // Keys are attribute values, not names: if two tags each carry an attribute
                    // with value "Save", key "Save" maps to both entries, so one edit reaches
                    // every tag sharing that value.
                    _attributes =
                        Selector.GetTags().Select(tag => tag.GetAttributes())
                                .SelectMany(x => x)
                                .Where(x => !s_excludedAttributes.Contains(x.GetName()))
                                .GroupBy(x => x.GetValue().ToString())
                                .ToDictionary(x => x.Key, x => x.ToList());

                    _areAttributesComputed = true;
                }

                return _attributes;
            }
        }

        public string SelectorString 
        {
            get
            {
                if (!_isSelectorStringComputed)
                {
                    // Cached until a change with the string flag clears _isSelectorStringComputed.
                    _selectorString = Selector.ToString(SelectorSerializationFlags.Compact | SelectorSerializationFlags.EncodeSpecialChars);
                    _isSelectorStringComputed = true;
                }

                return _selectorString;
            }
        }

        public Selector Selector
        {
            get { return _selector; }

            private set
            {
                // if it's already initialized and the new value is the same don't do anything
                if (null != _selector && _selector.IsEqual(value))
                {
                    return;
                }

                _selector = value;
                // Both flags are true, so both caches are cleared before any listener reads them.
                RaiseSelectorChanged(stringChanged: true, valuesChanged: true);
            }
        }

        public HierarchyElement[] Hierarchy
        {
            get { return _hierarchy; }
            set
            {
                _hierarchy = value;
                // A null value reports isAttached false, which is how a model detaches.
                RaiseLiveElementAttached(isAttached: value != null);
            }
        }

        public bool HasHierarchy { get { return _hierarchy != null; } }

        public bool IsAttachedToLive { get { return HasHierarchy; } }

        public bool IsEditingTopLevelSelector { get { return Selector.IsTopLevel(); } }
        public bool IsEditingRelativeSelector { get { return !IsEditingTopLevelSelector; } }

        public bool HasParentSelector { get { return HasHierarchy && IsEditingRelativeSelector; } }

        public Selector ParentSelector
        {
            get
            {
                // Reads Hierarchy without a null check; falls back to the second entry's tag when
                // the first entry has no element, so it needs at least two entries in that case.
                return Hierarchy[0].Element != null ? Hierarchy[0].Element.Selector : Hierarchy[1].Tag.AsSelector(true);
            }
        }

        #endregion

        #region Events

        internal event SelectorPropertyChanged OnSelectorChanged;
        public event SelectorAttributeRemoved OnAttributeRemoved;
        public event LiveElementAttached OnLiveElement;

        #endregion

        #region Construction

        static EditingModel()
        {
            s_excludedAttributes = new HashSet<string>()
            {
                "idx",
                "role",
                "up",
                "tag",
            };
        }

        public EditingModel()
        {
            // _selector is still null here, so the setter skips the equality check and always
            // assigns.
            Selector = new Selector();
        }

        public EditingModel(string strSelector)
        {
            SetSelector(strSelector);
        }

        #endregion

        #region Methods and Events

        /// <summary>
        /// The reset flags let a caller report a change without dropping a cache; every caller in
        /// this class leaves them true.
        /// </summary>
        private void RaiseSelectorChanged(bool stringChanged = false, bool valuesChanged = false, bool resetIsSelectorTextComputed = true, bool resetAreAttributesComputed = true)
        {
            if (stringChanged && resetIsSelectorTextComputed)
            {
                _isSelectorStringComputed = false;
            }
            if (valuesChanged && resetAreAttributesComputed)
            {
                _areAttributesComputed = false;
            }

            if (OnSelectorChanged != null)
            {
                OnSelectorChanged(this, new SelectorChangeInfo(stringChanged, valuesChanged));
            }
        }

        private void RaiseAttributeRemoved(string name)
        {
            if (OnAttributeRemoved != null)
            {
                OnAttributeRemoved(this, name);
            }
        }

        public void RaiseLiveElementAttached(bool isAttached)
        {
            if (OnLiveElement != null)
            {
                OnLiveElement(this, isAttached);
            }
        }

        public void SetSelector(string strSelector)
        {
            Selector = new Selector(strSelector);
        }

        public void SetSelector(Selector newSelector)
        {
            Selector = newSelector.Clone();
        }

        /// <summary>
        /// One row per distinct value, selected if any attribute sharing that value is active.
        /// </summary>
        public SelectorAttr[] GetAttributes()
        {
            return Attributes.Keys.Select(key => new SelectorAttr(key, Attributes[key].Any(x => x.IsActive()))).ToArray();
        }

        /// <summary>
        /// A null, unchanged or unknown oldVal does nothing. If newVal is already a key the groups
        /// merge: with "A" (1 entry) and "B" (2), changing "A" to "B" leaves "B" with 3 entries,
        /// drops "A" and raises OnAttributeRemoved with "A".
        /// </summary>
        public void ChangeValues(string oldVal, string newVal)
        {
            if (oldVal == null)
                return;
            if (oldVal == newVal)
                return;
            if (!Attributes.ContainsKey(oldVal))
            {
                return;
            }

            var attrs = Attributes[oldVal];
            foreach (var x in attrs)
            {
                x.SetValue(newVal);
            }
            // Safe to read the field directly because the Attributes getter above has already
            // computed it.
            var removed = _attributes.ContainsKey(newVal);
            Attributes[newVal] = removed ? Attributes[newVal].Concat(attrs).ToList() : attrs;

            Attributes.Remove(oldVal);

            // update the Selector object as well
            RaiseSelectorChanged(true);

            // Removal is reported only after listeners have seen the selector change.
            if (removed)
            {
                RaiseAttributeRemoved(oldVal);
            }
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException if value is not a current key.
        /// </summary>
        public void ChangeActive(string value, bool isActive)
        {
            foreach(var at in Attributes[value])
                at.SetActive(isActive);
            // update the Selector object as well
            RaiseSelectorChanged(true);
        }

        /// <summary>
        /// A relative selector is prefixed with the top parent selector of elem before repair. On
        /// success Hierarchy is set before Selector, so OnLiveElement fires before
        /// OnSelectorChanged; on failure nothing changes.
        /// </summary>
        public bool AttachToElement(UiElement elem)
        {
            var sel = Selector.Clone().SetIsTopLevel(false);
            var selParentSelector = IsEditingTopLevelSelector ? new Selector() : elem.TopParent(false).Selector;
            selParentSelector.Concat(sel);
            HierarchyElement[] hi;
            var success = new ProbabilisticSelectorRepair().TryRepairSelector(null, elem, selParentSelector.GetTags(), out hi);
            if (success)
            {
                Hierarchy = hi;
                Selector = sel;
            }

            return success;
        }

        public ValidationStatus ValidateLiveElement()
        {
            // Without a live element's hierarchy there is nothing to validate against.
            if (Hierarchy == null || Hierarchy.Length == 0)
            {
                return ValidationStatus.InvalidLiveElement;
            }

            // Works on new entry objects so the tag rewrites below leave the stored hierarchy
            // untouched unless validation succeeds.
            var h = Hierarchy.Select(h_ => new HierarchyElement {Element = h_.Element, Tag = h_.Tag}).ToArray();
            var sel = Selector.Clone().SetIsTopLevel(false);
            // A relative selector is prefixed with the second entry's tag, the same fallback
            // ParentSelector uses.
            var selChosen = IsEditingTopLevelSelector ? sel : Hierarchy[1].Tag.AsSelector(true).Concat(sel);
            var allTags = selChosen.GetTags();

            // Only entries with a tag are paired with selector tags, by position; for example, 3
            // selector tags against 4 tagged entries is a mismatch.
            var l = h.Where(x => x.Tag != null).ToList();
            if (allTags.Length != l.Count)
            {
                return ValidationStatus.HierarchyAndTagNumberMismatch;
            }

            // update all the tag sizes with the values from the Selector object
            for (var i = 0; i < allTags.Length; i++)
            {
                l[i].Tag = allTags[i];
            }

            // Hierarchy and selector are committed only when the index repair succeeds.
            if (HierarchyElement.TryFixIdx(h))
            {
                Hierarchy = h;
                Selector = sel;
                return ValidationStatus.Ok;
            }
            else
            {
                return ValidationStatus.Invalid;
            }
        }
        #endregion
    }

    /// <summary>
    /// Value setter stores the previous value in OldValue; the constructor goes through it, so
    /// OldValue starts null.
    /// </summary>
    public class SelectorAttr
    {
        private string _value;
        public string Value
        {
            get { return _value; }
            set
            {
                OldValue = Value;
                _value = value;
            }
        }
        public string OldValue
        {
            get; set;
        }

        public bool IsSelected { get; set; }

        public SelectorAttr(string value, bool isSelected = false)
        {
            Value = value;
            IsSelected = isSelected;
        }
    }
}
