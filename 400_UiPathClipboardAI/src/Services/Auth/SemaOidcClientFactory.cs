/*
 * Builds Auth0-backed OIDC clients on demand from services injected once at construction. Each
 * Create call returns a new Auth0SemaOidcClient that shares the same browser, async, logger and
 * configuration dependencies. It returns null when the external OIDC package is not available, so
 * callers must handle a null client.
 */
using System;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Logger;

namespace UiPath.ClipboardAI.Services.Auth;

internal class SemaOidcClientFactory : ISemaOidcClientFactory
{
  private readonly IDriverBrowserService _driverBrowserService;
  private readonly IDriverAsyncService _driverAsyncService;
  private readonly ITaggedLoggerFactory _taggedLoggerFactory;
  /// <summary>
  /// Passed on without being evaluated, because this class never reads its Value.
  /// </summary>
  private readonly Lazy<IServerConfigurationService> _serverConfig;
  private readonly IExternalPackagesService _externalPackagesService;

  public SemaOidcClientFactory(
      IDriverBrowserService driverBrowserService,
      IDriverAsyncService driverAsyncService,
      ITaggedLoggerFactory taggedLoggerFactory,
      Lazy<IServerConfigurationService> configService,
      IExternalPackagesService externalPackagesService)
  {
    _driverBrowserService = driverBrowserService;
    _driverAsyncService = driverAsyncService;
    _taggedLoggerFactory = taggedLoggerFactory;
    _serverConfig = configService;
    _externalPackagesService = externalPackagesService;
  }

  public ISemaOidcClient Create()
  {
    // A missing OIDC package produces null rather than an exception.
    if (!_externalPackagesService.IsOidcClientAvailable) return null;

    return new Auth0SemaOidcClient(
       _driverBrowserService,
       _driverAsyncService,
       _taggedLoggerFactory,
       _serverConfig);
  }
}
