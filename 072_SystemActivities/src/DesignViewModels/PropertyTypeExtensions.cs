/*
 * Tells whether a property type can hold an expression, by testing it against Argument and
 * ActivityWithResult.
 */
using System.Activities.ViewModels;

namespace System.Activities.DesignViewModels
{
    public static class PropertyTypeExtensions
    {
        public static bool SupportsExpression(this Type propertyType)
        {
            return propertyType.Is<Argument>() || propertyType.Is<ActivityWithResult>();
        }
    }
}
