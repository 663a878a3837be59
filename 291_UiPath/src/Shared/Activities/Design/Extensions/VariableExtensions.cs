using System.Activities;

namespace UiPath.Shared.Activities.Design.Extensions
{
    public static class VariableExtensions
    {
        /// <summary>
        /// Bridges a runtime Type to the generic method through reflection. The out value comes
        /// back through slot 1 of the parameter array.
        /// </summary>
        public static bool TryGetDefaultValue(this Variable variable, out object value)
        {
            value = null;
            // variable must not be null here, because its Type is read before the generic method's
            // null check.
            var method = typeof(VariableExtensions).GetMethod(nameof(TryGetDefaultValueWithType)).MakeGenericMethod(variable.Type);

            var parameters = new object[] { variable, null };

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

            return variable.Default.TryGetDefaultExpressionValue(out value);
        }
    }
}
