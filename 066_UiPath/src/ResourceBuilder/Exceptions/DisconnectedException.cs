/*
 * Exception that carries no custom message, code or data.
 */
using System;

namespace UiPath.ResourceBuilder.Exceptions;

[Serializable]
public class DisconnectedException : Exception
{
    public DisconnectedException() { }
}
