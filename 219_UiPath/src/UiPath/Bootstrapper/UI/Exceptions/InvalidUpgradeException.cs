/*
 * A serializable exception with an optional message; callers tell it apart only by its type.
 */
using System;

namespace UiPath.Bootstrapper.UI.Exceptions
{
    [Serializable]
    internal class InvalidUpgradeException : Exception
    {
        public InvalidUpgradeException() { }

        public InvalidUpgradeException(string message) : base(message) { }
    }
}
