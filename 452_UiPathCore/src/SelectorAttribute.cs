/*
 * Stores one selector attribute as a name, an untyped value and an active flag, with copying, a
 * match test against a UiElement and an equality test.
 */
using System;

namespace UiPath.Core
{
    public class SelectorAttribute : ICloneable
    {
        private object _value;
        private string _name = "";
        private bool _isActive = true;

        public SelectorAttribute()
        {
        }

        public SelectorAttribute(string name, object value)
        {
            _name = name;
            _value = value;
        }

        private SelectorAttribute(SelectorAttribute a)
            : this(a._name, a._value)
        {
            _isActive = a._isActive;
        }

        public object Clone()
        {
            return Copy();
        }

        public SelectorAttribute Copy()
        {
            // The copy keeps the name, the active flag and the same value object, which is shared
            // rather than duplicated.
            return new SelectorAttribute(this);
        }

        public string GetName()
        {
            return _name;
        }

        public object GetValue()
        {
            return _value;
        }

        public bool IsActive()
        {
            return _isActive;
        }

        public SelectorAttribute SetActive(bool isActive)
        {
            _isActive = isActive;
            return this;
        }

        public SelectorAttribute SetValue(object value)
        {
            _value = value;
            return this;
        }

        public bool Matches(UiElement element)
        {
            if (element == null)
            {
                // Match failed
                return false;
            }

            // Gets the value named _name from the element; a null result matches only a null
            // _value, and otherwise Equals is type-sensitive, so int 1 does not match string "1".
            object attribValue = element.Get(_name, false);
            if (attribValue == null)
            {
                return _value == null;
            }
            return attribValue.Equals(_value);
        }

        public bool IsEqual(SelectorAttribute attr)
        {
            if (!_name.Equals(attr._name))
            {
                return false;
            }

            if (attr._isActive != _isActive)
            {
                return false;
            }

            if (_value != null)
            {
                // Values are compared by their ToString text under the invariant culture, so int 1
                // and string "1" count as equal here, unlike in Matches; the active flag must also
                // agree.
                if (!_value.ToString().Equals(attr._value?.ToString(), StringComparison.InvariantCulture))
                {
                    return false;
                }
            }
            else
            {
                if (attr._value != null)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
