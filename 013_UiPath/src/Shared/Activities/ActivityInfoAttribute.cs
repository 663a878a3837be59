/*
 * Class-level attribute carrying display and helper metadata for an activity: a color, a card flag
 * and three helper types.
 */
namespace UiPath.Shared.Activities
{
    using System;

    [AttributeUsage(AttributeTargets.Class)]
    internal class ActivityInfoAttribute : Attribute
    {
        public string Color { get; set; }

        public bool IsCard { get; set; }

        public Type ExpressionAssistant { get; set; }

        public Type ScopeAssistant { get; set; }

        public Type CardInformationProvider { get; set; }
    }
}
