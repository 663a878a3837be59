using System.Activities;

namespace UiPath.Core.Activities
{
    internal static class LocalResourceHelper
    {
        /// <summary>
        /// Helper method that returns a file path without URL prefix if the property is used as the localResource argument, unchanged otherwise
        /// </summary>
        public static object? GetNormalizedLocalPath(string updatedPropertyName, string targetPropertyName, object? value)
        {
            // Only the property bound to the local resource argument is changed; any other
            // property's value passes through as is.
            if (targetPropertyName.Equals(updatedPropertyName))
            {
                // if the property is one of the ones bound to the localResource argument
                // normalize the local path, leaving the localResource intact
                // this is needed to be able to resolve the local path in the view model
                if (value is InArgument<string> arg)
                {
                    return FilePathHelpers.GetNormalizedPath(arg);
                }
                // For the target property, any value that is not an InArgument of string becomes
                // null.
                return null;
            }
            return value;
        }
    }
}
