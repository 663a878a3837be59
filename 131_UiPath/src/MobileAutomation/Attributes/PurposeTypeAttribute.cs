/*
 * Class-level attribute that tags a class with one SelectionPurpose value, fixed at construction
 * and exposed read-only.
 */
using System;

namespace UiPath.MobileAutomation.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class PurposeTypeAttribute : Attribute
    {
        public PurposeTypeAttribute(Enums.SelectionPurpose selectionPurposeType)
        {
            SelectionPurposeType = selectionPurposeType;
        }

        public Enums.SelectionPurpose SelectionPurposeType { get; }
    }
}
