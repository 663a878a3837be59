/*
 * Collects exception types and the HTTP status for each, through chained Add calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Net;

namespace UiPath.Platform.Service.ExceptionHandling;

public class HttpExceptionConfigBuilder
{
  private readonly IDictionary<Type, HttpStatusCode> _mapping = new Dictionary<Type, HttpStatusCode>();

  /// <summary>
  /// Each read copies the current entries into a new immutable snapshot.
  /// </summary>
  public ImmutableDictionary<Type, HttpStatusCode> Mapping => _mapping.ToImmutableDictionary();

  public HttpExceptionConfigBuilder Add<T>(HttpStatusCode httpStatusCode) where T : class
  {
    // Adding the same type twice keeps the last status given.
    _mapping[typeof(T)] = httpStatusCode;
    return this;
  }
}
