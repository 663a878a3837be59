/*
 * Property attribute storing one arbitrary object, set in the constructor and read-only
 * afterwards.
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
