/*
 * Catches any exception thrown further down the request pipeline and turns it into a JSON ApiError
 * response with a matching status code. The status comes from three checks in order: the injected
 * mapper, then 499 for a Kestrel BadHttpRequestException reporting an unexpected end of request
 * content, then a StatusCodeAttribute declared on the exception's own class. With no mapper
 * supplied, EmptyHttpExceptionMapper stands in, so only the last two checks can give a code.
 */
using System;
using System.Net;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Http;

using UiPath.Platform.Logging.Abstractions;

namespace UiPath.Platform.Service.ExceptionHandling;

public class ExceptionHandlingMiddleware
{
  private const HttpStatusCode ClientClosedRequestHttpStatusCode = (HttpStatusCode)499;
  private readonly RequestDelegate _next;
  private readonly IUiPathLogger<ExceptionHandlingMiddleware> _logger;

  private readonly IHttpExceptionMapper _httpExceptionMapper;

  public ExceptionHandlingMiddleware(
    RequestDelegate next,
    IUiPathLogger<ExceptionHandlingMiddleware> logger,
    IHttpExceptionMapper? httpExceptionMapper = null)
  {
    _logger = logger;
    _httpExceptionMapper = httpExceptionMapper ?? new EmptyHttpExceptionMapper();
    _next = next;
  }

  public async Task InvokeAsync(HttpContext httpContext)
  {
    try
    {
      await _next(httpContext);
    }
    catch (Exception e)
    {
      // The caught exception is saved in the request's Items under LoggingMiddleware.ExceptionKey
      // before the error response is written.
      httpContext.Items[LoggingMiddleware.ExceptionKey] = e;
      await HandleException(httpContext, e);
    }
  }

  /// <summary>
  /// The match is on the exact message text, so any other wording is not counted as cancellation.
  /// </summary>
  private static bool GenericExceptionIsInFactCausedByCancellation(
    Exception e) => e is Microsoft.AspNetCore.Server.Kestrel.Core.BadHttpRequestException &&
                    e.Message == "Unexpected end of request content.";

  private Task HandleException(
    HttpContext context,
    Exception exception)
  {
    var error = GetApiError(exception);

    context.Response.ContentType = "application/json";
    context.Response.StatusCode = (int)error.StatusCode;

    return context.Response.WriteAsync(
      JsonSerializer.Serialize(error));
  }

  private ApiError GetApiError(Exception exception)
  {
    var statusCode = GetMappedHttpStatusCode(exception);

    // Zero means no step produced a code, so the answer is 500 with a generic message.
    return statusCode != 0
      ? new(statusCode, exception.Message)
      : new(HttpStatusCode.InternalServerError, "An unexpected error occurred.");
  }

  private HttpStatusCode GetMappedHttpStatusCode(Exception exception)
  {
    var mappedHttpStatusCode = _httpExceptionMapper.GetForException(exception);

    if (mappedHttpStatusCode != 0)
    {
      return mappedHttpStatusCode;
    }

    // here we ensure that if a BadHttpRequestException is thrown for some reason that was actually caused by a cancellation, we return a 499 status code
    if (GenericExceptionIsInFactCausedByCancellation(exception))
    {
      return ClientClosedRequestHttpStatusCode;
    }

    // Passing false means attributes on base classes are not read. For example, a subclass of
    // PartitionNotActiveException that has no attribute of its own gets 0 here and ends up as a
    // 500.
    var customAttribute = exception
      .GetType()
      .GetCustomAttribute<StatusCodeAttribute>(false);

    return customAttribute is not null
      ? customAttribute.Value
      : default;
  }
}
