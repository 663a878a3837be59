/*
 * Attaches to a design value the name and type of the DesignProperty that currently holds it, so
 * code given only the value can find its origin. Each value is first normalized to a key. A
 * ModelItem is unwrapped to its current value, an argument to its expression, and only
 * IValueSerializableExpression instances are kept; anything else is ignored. The
 * ConditionalWeakTable holds its keys weakly, so entries do not keep expressions alive.
 */
using System.Activities.Presentation.Model;
using System.Activities.XamlIntegration;
using System.Runtime.CompilerServices;

namespace System.Activities.DesignViewModels
{
    internal static class DesignPropertyValueExtender
    {
        private static readonly ConditionalWeakTable<object, DesignValueInformation> Information = new ConditionalWeakTable<object, DesignValueInformation>();

        internal static void SetInformation(object value, DesignProperty property)
        {
            var target = GetTarget(value);
            if (target == null)
            {
                return;
            }

            // AddOrUpdate replaces any existing entry, so the most recent holder wins.
            Information.AddOrUpdate(target, new DesignValueInformation(property));
        }

        internal static void ClearInformation(object value)
        {
            var target = GetTarget(value);
            if (target != null)
            {
                // Removes by key, so whichever property recorded last loses its entry.
                Information.Remove(target);
            }
        }

        internal static DesignValueInformation GetInformation(object value)
        {
            var target = GetTarget(value);
            if (target == null)
            {
                return null;
            }

            Information.TryGetValue(target, out var result);
            return result;
        }

        private static object GetTarget(object value)
        {
            // Unwrap ModelItem
            if (value is ModelItem modelItem)
            {
                value = modelItem.GetCurrentValue();
            }

            // Unwrap Argument
            if (value is Argument argument)
            {
                // An argument is keyed by its expression without the IValueSerializableExpression
                // check below. A null expression means nothing is recorded or found.
                return argument.Expression;
            }

            // Use IValueSerializableExpression instead of IExpressionWrapper<InArgument> because it may also happen that the Variable passed as the Activity.
            return value is IValueSerializableExpression ? value : null;
        }

        internal class DesignValueInformation
        {
            /// <summary>
            /// Carries a null name and a null type.
            /// </summary>
            internal static readonly DesignValueInformation Empty = new DesignValueInformation();

            private DesignValueInformation() 
            {

            }

            /// <summary>
            /// Copies the name and type at recording time; later changes to the property are not
            /// reflected.
            /// </summary>
            internal DesignValueInformation(DesignProperty property)
            {
                PropertyName = property.Name;
                PropertyType = property.PropertyType;
            }

            internal string PropertyName { get; }
            internal Type PropertyType { get; }
        }
    }
}
