/*
 * Guard helpers that throw ArgumentNullException or ArgumentException when a check fails; the mask
 * attribute's setters use them.
 */
using System;

namespace UiPath.DatabaseMask
{
    class Preconditions
    {
        public static T CheckNotNull<T>(T value, string errorMessage)
        {
            if (value == null)
            {
                // This constructor takes the text as the parameter name, not as the message.
                throw new ArgumentNullException(errorMessage);
            }
            return value;
        }

        public static void CheckArgument(bool expression, string errorMessage)
        {
            if (!expression)
            {
                throw new ArgumentException(errorMessage);
            }
        }
    }
}
