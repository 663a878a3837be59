/*
 * A class-only attribute that carries an activity's color and the types of its expression
 * assistant and card information provider.
 */
using System;

namespace UiPath.Shared.Activities
{
    [AttributeUsage(AttributeTargets.Class)]
    internal sealed class ActivityInfoAttribute : Attribute
    {
        public string Color { get; set; }

        public Type ExpressionAssistant { get; set; }

        public Type CardInformationProvider { get; set; }
    }
}
