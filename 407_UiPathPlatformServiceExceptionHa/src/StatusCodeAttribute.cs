/*
 * Attaches an HTTP status to an exception class, which the middleware uses when no configured
 * mapping applies.
 */
using System;
using System.Net;

namespace UiPath.Platform.Service.ExceptionHandling;

[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public class StatusCodeAttribute : Attribute
{
  public StatusCodeAttribute(HttpStatusCode statusCode)
  {
    Value = statusCode;
  }
  public HttpStatusCode Value { get; private set; }
}
