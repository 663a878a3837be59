/*
 * Exception with only a message constructor and no status attribute.
 */
using System;

namespace UiPath.Platform.Service.ExceptionHandling;

public class LedgerException : Exception
{
  public LedgerException(string message) : base(message)
  {
  }
}
