/*
 * Marks a property with a replacement value, which is kept in ChangeTo for code that reads the
 * attribute.
 */
using System;

namespace UiPath.MobileAutomation.Activities.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ChangeIfWebSelectorAttribute : Attribute
    {
        public ChangeIfWebSelectorAttribute(object changeTo)
        {
            ChangeTo = changeTo;
        }

        public object ChangeTo { get; }
    }
}
