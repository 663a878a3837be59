/*
 * An exception that carries only a message, with no inner exception or extra data.
 */
using System;

namespace UiPath.DocumentUnderstanding.ML.Activities.Exceptions;

[Serializable]
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal class NotSupportedServerVersionException : Exception
{
    public NotSupportedServerVersionException(string message) : base(message)
    {
    }
}
