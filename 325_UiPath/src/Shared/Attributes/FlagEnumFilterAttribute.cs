/*
 * An attribute usable only on properties, carrying one arbitrary value, Selectable, which is set
 * in the constructor and read-only.
 */
using System;

namespace UiPath.Shared.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    internal class FlagEnumFilterAttribute : Attribute
    {
        public FlagEnumFilterAttribute(object selectable)
        {
            Selectable = selectable;
        }

        public object Selectable { get; }
    }
}
