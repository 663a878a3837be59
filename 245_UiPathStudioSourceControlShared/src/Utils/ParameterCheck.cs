using System;

namespace UiPath.Studio.SourceControl.Shared.Utils
{
    public static class ParameterCheck
    {
        /// <exception cref="ArgumentNullException">The value is null.</exception>
        public static void ThrowIfNull(object value, string parameterName)
        {
            if (value == null)
            {
                throw new ArgumentNullException(parameterName);
            }
        }
    }
}
