/*
 * Contract for turning an exception into an HTTP status code.
 */
using System;
using System.Net;

namespace UiPath.Platform.Service.ExceptionHandling;

public interface IHttpExceptionMapper
{
  HttpStatusCode GetForException<T>(T exception) where T : Exception;
}
