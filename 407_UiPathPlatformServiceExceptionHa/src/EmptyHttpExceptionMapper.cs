/*
 * Mapper that maps nothing: it returns 0, which the middleware reads as unmapped.
 */
using System;
using System.Net;

namespace UiPath.Platform.Service.ExceptionHandling;

public class EmptyHttpExceptionMapper : IHttpExceptionMapper
{
  public HttpStatusCode GetForException<T>(T exception) where T : Exception => default;
}
