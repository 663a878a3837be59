/*
 * Looks up a status by the exception's exact runtime type, in the snapshot taken from the builder
 * when the mapper is built.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace UiPath.Platform.Service.ExceptionHandling;

public class HttpExceptionMapper : IHttpExceptionMapper
{
  private readonly IDictionary<Type, HttpStatusCode> _mapping;

  public HttpExceptionMapper(HttpExceptionConfigBuilder httpExceptionConfigBuilder)
  {
    _mapping = httpExceptionConfigBuilder.Mapping;
  }

  public HttpStatusCode GetForException<T>(T exception) where T : Exception
  {
    // Base types are not searched. On a miss, value stays 0, which the middleware treats as
    // unmapped.
    _mapping.TryGetValue(exception.GetType(), out var value);

    return value;
  }
}
