/*
 * A serializable exception with an optional message and no extra state; callers tell it apart only
 * by its type.
 */
using System;

namespace UiPath.Bootstrapper.UI.Exceptions
{
    [Serializable]
    internal class InsufficientDiskSpaceException : Exception
    {
        public InsufficientDiskSpaceException() { }

        public InsufficientDiskSpaceException(string message) : base(message) { }
    }
}
