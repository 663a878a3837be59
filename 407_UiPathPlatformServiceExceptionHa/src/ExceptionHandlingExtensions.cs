/*
 * Registers the exception-to-status mapping with dependency injection. The caller's config
 * callback fills a new HttpExceptionConfigBuilder, which HttpExceptionMapper then reads.
 */
using System;

using Microsoft.Extensions.DependencyInjection;

namespace UiPath.Platform.Service.ExceptionHandling;

public static class ExceptionHandlingExtensions
{
  public static IServiceCollection AddHttpExceptionMapping(this IServiceCollection services, Action<HttpExceptionConfigBuilder> config)
    => services
      .AddTransient(provider =>
      {
        var configBuilder = new HttpExceptionConfigBuilder();
        config(configBuilder);
        return configBuilder;
      })
      .AddTransient<IHttpExceptionMapper, HttpExceptionMapper>();
}
