/*
 * Reads the default value of a variable or workflow argument as an object when its type is known
 * only at run time. Each untyped method closes a generic method over that type by reflection,
 * invokes it and takes the result from the parameters array. The evaluation itself is left to
 * TryGetDefaultExpressionValue.
 */
using System.Activities;

namespace UiPath.Shared.Activities.Design.Extensions
{
    public static class VariableExtensions
    {
        public static bool TryGetDefaultValue(this Variable variable, out object value)
        {
            value = null;
            // The lookup by name only works while TryGetDefaultValueWithType stays public and has
            // no overload.
            var method = typeof(VariableExtensions).GetMethod(nameof(TryGetDefaultValueWithType)).MakeGenericMethod(variable.Type);

            var parameters = new object[] { variable, null };

            var success = (bool)method.Invoke(null, parameters);
            if (success)
            {
                // Invoke writes out arguments back into the array, so slot 1 now holds the value.
                value = parameters[1];
            }

            return success;
        }

        /// <summary>
        /// The default value of a workflow argument: the literal or constant expression that its
        /// argument holds.
        /// </summary>
        public static bool TryGetDefaultValue(this DynamicActivityProperty property, out object value)
        {
            value = null;
            if (!(property?.Value is Argument argument) || argument.Expression == null)
            {
                return false;
            }

            var method = typeof(ActivityWithResultExtensions).GetMethod(nameof(ActivityWithResultExtensions.TryGetDefaultExpressionValue)).MakeGenericMethod(argument.ArgumentType);
            var parameters = new object[] { argument.Expression, null };

            var success = (bool)method.Invoke(null, parameters);
            if (success)
            {
                value = parameters[1];
            }

            return success;
        }

        public static bool TryGetDefaultValueWithType<T>(this Variable variable, out T value)
        {
            value = default(T);

            if (variable == null)
            {
                return false;
            }

            // A variable without a Default expression gives false, because neither type test on
            // the expression matches null.
            return variable.Default.TryGetDefaultExpressionValue(out value);
        }
    }
}
