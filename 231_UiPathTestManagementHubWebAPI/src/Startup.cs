/*
 * Sets up the web host for the test management API and its single-page front end. The constructor
 * first points NLog at the "NLog" configuration section. ASP.NET Core then calls
 * ConfigureServices, which registers configuration, telemetry, feature flags, plugins, hosted
 * services, Swagger, authentication, database, migration, versioning and data-protection services.
 * After that, Configure builds the request pipeline from the resulting provider, where middleware
 * order sets how each request is handled. Configure computes the path of index.html once and
 * shares it between the static-file options and a fallback branch. That branch serves the page for
 * unmatched routes when a gateway or path base is in use.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net;
using Asp.Versioning;
using Asp.Versioning.ApiExplorer;
using Microsoft.ApplicationInsights.DependencyCollector;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Cors.Infrastructure;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.SpaServices.Extensions;
using Microsoft.AspNetCore.SpaServices.Extensions.Proxy;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Configuration.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Http;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Primitives;
using Microsoft.Net.Http.Headers;
using Microsoft.OpenApi.Models;
using Newtonsoft.Json;
using NLog;
using NLog.Extensions.Logging;
using Swashbuckle.AspNetCore.Swagger;
using Swashbuckle.AspNetCore.SwaggerGen;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.FeatureFlags;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.HeartBeatManager;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Plugin;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.Common.Serialization;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.Synchronization;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Configuration.Configuration;
using UiPath.TestManagementHub.SignalR;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.WebAPI.Authentication;
using UiPath.TestManagementHub.WebAPI.FeatureFlags;
using UiPath.TestManagementHub.WebAPI.Filters;
using UiPath.TestManagementHub.WebAPI.HealthChecks;
using UiPath.TestManagementHub.WebAPI.Plugins;
using UiPath.TestManagementHub.WebAPI.StaticFiles;
using UiPath.TestManagementHub.WebAPI.Telemetry;
using UiPath.TestManagementHub.WebAPI.TenantOperations;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.DataProtection;
using UiPath.TestManagementHub.WebApiCommon.Middleware;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.WebApiCommon.Service.Impl;
using UiPath.TestManagementHub.WebApiCommon.Services.Impl;
using UiPath.Platform.Telemetry;
using UiPath.Scheduler.AspNetCore.Extensions;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.Mapping;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authentication;

namespace UiPath.TestManagementHub.WebAPI
{
    /// <summary>
    /// The main startup point for the framework
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class Startup
    {
        /// <summary>
        /// The default page
        /// </summary>
        private const string DefaultPage = @"index.html";

        /// <summary>
        /// The end of the version-1 API, as the version-1 actions name it, for cloud and on-premises
        /// </summary>
        private const string ApiSunsetTime = "31st March 2023";

        /// <summary>
        /// The configuration
        /// </summary>
        private readonly IConfiguration _configuration;

        /// <summary>
        /// Reference to the Environment
        /// </summary>
        private readonly IWebHostEnvironment _environment;

        /// <summary>
        /// Initializes a new instance of the <see cref="Startup" /> class.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="environment">The environment.</param>
        public Startup(IConfiguration configuration, IWebHostEnvironment environment)
        {
            _configuration = configuration;
            // Replaces NLog's process-wide configuration inside the constructor, so that loggers
            // created during service registration and afterwards use the "NLog" section of this
            // configuration.
            LogManager.Configuration = new NLogLoggingConfiguration(_configuration.GetSection("NLog"));
            _environment = environment;
        }

        /// <summary>
        /// Configures the services used by the app.
        /// </summary>
        /// <param name="services">The service collection.</param>
        public void ConfigureServices(IServiceCollection services)
        {
            // TryAddTransient only adds this builder if no HttpMessageHandlerBuilder is registered
            // yet. Placing it before AddHttpClient further down decides which builder the client
            // factory gets.
            services.TryAddTransient<HttpMessageHandlerBuilder, TmHttpMessageHandlerBuilder>();

            // Registers these configuration types from _configuration. The next call reads two of
            // them straight from configuration because no service provider exists yet during
            // registration.
            services.AddConfig<TmhTelemetryConfiguration>(_configuration);
            services.AddConfig<SignalRConfiguration>(_configuration);
            services.AddConfig<TelemetrySettings>(_configuration);
            services.AddConfig<LlmAzureOpenAIConfiguration>(_configuration);
            services.AddConfig<LlmGatewayConfiguration>(_configuration);

            services.AddTmhTelemetry(_configuration.GetConfig<TmhTelemetryConfiguration>(), _configuration.GetConfig<TelemetrySettings>());

            // Feature Flags to be used at startup
            services.AddSingleton<DefaultFeatureFlagService>();
            // Forwards the interface to the concrete singleton so both resolve to one shared
            // instance instead of two separate ones.
            services.AddSingleton<IDefaultFeatureFlagService>(x => x.GetRequiredService<DefaultFeatureFlagService>());

            // The feature-flag implementation is picked once, at registration. When LaunchDarkly
            // is disabled, IFeatureFlagService forwards to the same DefaultFeatureFlagService
            // instance as above.
            if (_configuration.GetConfig<LaunchDarklyConfiguration>().Enabled)
            {
                services.AddSingleton<IFeatureFlagService, LaunchDarklyFeatureFlagService>();
            }
            else
            {
                services.AddSingleton<IFeatureFlagService>(x => x.GetRequiredService<DefaultFeatureFlagService>());
            }

            // The LaunchDarkly client is registered whether or not the Enabled flag is set.
            services.AddSingleton<ILaunchDarklyClient, LaunchDarklyClient>();

            // The same PluginManager instance is put in the container and used just below to let
            // plugins add their own services with the database connection string.
            services.AddSingleton<IPluginManager>(PluginManager.GetInstance());

            // Load connector plugin plugin service
            var pluginConfiguration = new PluginConfiguration(GetConnectionString());
            PluginManager.GetInstance().LoadServices(services, pluginConfiguration);
            // Add backgroud tasks manager
            services.AddSingleton<BackgroundTasksManagerHostedService>();
            // Registering the singleton and then a hosted-service factory that resolves it means
            // the host runs the very instance other services can inject.
            services.AddHostedService(c => c.GetService<BackgroundTasksManagerHostedService>());


            // Add event consumer manager
            services.AddSingleton<EventConsumerManagerHostedService>();
            // Same pattern as above: the hosted service the host starts is the singleton resolved
            // from the container.
            services.AddHostedService(c => c.GetService<EventConsumerManagerHostedService>());

         // Both dispatchers are kept under one interface. Resolving
         // IEnumerable<ISubscriberRegistrar> yields both, while resolving a single
         // ISubscriberRegistrar gives the last one registered.
         services.AddSingleton<ISubscriberRegistrar, ConnectorCommandDispatcher>();
         services.AddSingleton<ISubscriberRegistrar, ConnectorEventDispatcher>();

            services.AddSpaStaticFiles(configuration =>
            {
                // The SPA file root depends on the environment; see GetWebContentRootPath.
                configuration.RootPath = GetWebContentRootPath(_environment);
            });

            // Load supported cultures from configuration file or use default translation files.
            services.Configure<RequestLocalizationOptions>(options =>
            {
                // One list serves as both formatting cultures and UI cultures, so they always
                // match.
                var supportedCultures = CultureProvider.SupportedCultures.ToList();

                options.SupportedCultures = supportedCultures;
                options.SupportedUICultures = supportedCultures;

                options.DefaultRequestCulture = new Microsoft.AspNetCore.Localization.RequestCulture(CultureProvider.DefaultCulture);
            });

            // Setup CORS
            var basicConfig = _configuration.GetConfig<BasicConfiguration>();
            // A default CORS policy is added only when origins are configured. The configured
            // string is passed to WithOrigins as a single origin.
            if (!string.IsNullOrEmpty(basicConfig.CORSAllowOrigins))
            {
                services.AddCors(options => options.AddDefaultPolicy(builder =>
                   builder.WithOrigins(basicConfig.CORSAllowOrigins)
                          .AllowAnyHeader()
                          .AllowAnyMethod()));
            }

            // Override the default API routing behavior to use lowercase URLs.
            services.AddRouting(options => options.LowercaseUrls = true);

            // Configure Swagger middleware.
            services.AddSwaggerGen(options =>
            {
                // Schema ids come from the full type name with the nested-type separator replaced.
                // For example, "My.Ns.Outer+Inner" becomes "My.Ns.Outer.Inner", which keeps
                // same-named types in different namespaces apart.
                options.CustomSchemaIds(type => type.ToString().Replace("+", "."));

                var oauthSecurityScheme = new OpenApiSecurityScheme
                {
                    Type = SecuritySchemeType.OAuth2,
                    Flows = new OpenApiOAuthFlows
                    {
                        Implicit = new OpenApiOAuthFlow
                        {
                            AuthorizationUrl = new Uri(GetAuthenticationEndpoint() + "?return_uri=" + GetSwaggerEndpoint(), UriKind.Relative),
                            Scopes = new Dictionary<string, string>
                            {
                                { "openid", "Access read operations" },
                                { "profile", "Access write operations" }
                            }
                        }
                    },
                    Reference = new OpenApiReference
                    {
                        Id = "OAuth2",
                        Type = ReferenceType.SecurityScheme
                    }
                };

                // The reference Id doubles as the definition name, so requirements that point at
                // this scheme resolve to it.
                options.AddSecurityDefinition(oauthSecurityScheme.Reference.Id, oauthSecurityScheme);

                var bearerSecurityScheme = new OpenApiSecurityScheme
                {
                    Type = SecuritySchemeType.Http,
                    Scheme = "Bearer",
                    Reference = new OpenApiReference
                    {
                        Id = "Bearer",
                        Type = ReferenceType.SecurityScheme
                    }
                };

                options.AddSecurityDefinition(bearerSecurityScheme.Reference.Id, bearerSecurityScheme);

                // The OAuth2 and Bearer schemes go in separate requirement objects. In OpenAPI,
                // separate requirements are alternatives, so either one satisfies an operation;
                // putting both in one object would demand both.
                var securityRequirement = new OpenApiSecurityRequirement();
                securityRequirement.Add(oauthSecurityScheme, new List<string>());

                options.AddSecurityRequirement(securityRequirement);

                var bearerSecurityRequirement = new OpenApiSecurityRequirement();
                bearerSecurityRequirement.Add(bearerSecurityScheme, new List<string>());

                options.AddSecurityRequirement(bearerSecurityRequirement);

                // Operation ids take the form "Controller_Action", for example "Users_Get".
                options.CustomOperationIds(descriptor => $"{descriptor.ActionDescriptor.RouteValues["controller"]}_{descriptor.ActionDescriptor.RouteValues["action"]}");

                // Swashbuckle applies operation filters in the order they are registered here.
                options.OperationFilter<ApplySwaggerOperationAttributeFilter>();
                options.OperationFilter<SwaggerDefaultValues>();
                options.OperationFilter<ObsoleteRoutesFilter>();
                options.OperationFilter<SwaggerPermissionsEnhancerFilter>();

                // When several actions share a path and HTTP method, only the first description is
                // documented.
                options.ResolveConflictingActions(apiDescriptions => apiDescriptions.First());
            });

            // Lets schema generation follow Newtonsoft.Json attributes and settings rather than
            // System.Text.Json.
            services.AddSwaggerGenNewtonsoftSupport();

            // Both authentication and authorization registration take the environment into
            // account.
            services.AddAppAuthentication(_configuration, _environment);
            services.AddAppAuthorization(_environment);

            services.AddHttpContextAccessor();
            services.AddSingleton<IOperationContextAccessor, OperationContextAccessor>();
            services.AddSingleton<IApplicationRoutingService, ApplicationRoutingService>();

            // The bus and serialization settings come from process-wide GetInstance singletons;
            // the container hands out those same objects.
            services.AddSingleton<ISimpleServiceBus>(SimpleServiceBusImpl.GetInstance());

            services.AddSingleton<ISerializationSettings>(SerializationSettings.GetInstance());

            // Register Authorization Handlers
            services.AddSingleton<IAuthorizationHandler, OwnUserHandler>();
            services.AddSingleton<IAuthorizationHandler, OtherUserHandler>();

            var extensionProvider = new FileExtensionContentTypeProvider();
            // The provider maps file extensions to MIME types for the mapping service.
            services.AddSingleton<IMediaTypeMappingService>(new MediaTypeMappingService(extensionProvider));

            // Delayed subscription adding
            services.AddSingleton<HandlerRegistrationHostedService>();
            // Same singleton-plus-hosted-service pattern, used to add message subscriptions once
            // the host is running.
            services.AddHostedService(serviceProvider => serviceProvider.GetService<HandlerRegistrationHostedService>());

            // Configure AutoMapper
            services.AddAutoMapper();

            // JsonConvert.DefaultSettings is a static global. This lambda runs each time
            // Newtonsoft needs default settings, so every call loads them from the same
            // SerializationSettings instance that is registered above.
            JsonConvert.DefaultSettings = () => SerializationSettings
                .GetInstance()
                .LoadDefaultSettings();

            var connectionString = GetConnectionString();

            // Migration services are added only when automatic migrations are enabled. They use
            // the same connection string as the database contexts below.
            if (GetEnableAutomaticMigrations())
            {
                var migrationTags = GetMigrationTags();
                MigrationSettings migrationConfiguration = GetMigrationConfiguration();
                services.AddMigrationServices(connectionString, migrationTags, migrationConfiguration);
            }

            services.AddDatabaseContexts(connectionString);

            // Add configuration dependencies
            services.AddServiceConfigurations(_configuration);

            services.AddTmControllers();

            // Add all other services
            services.AddDomainServices(_configuration);

            services.AddHttpClient();

            // Adds versioning service
            var apiVersioning = services.AddApiVersioning(options =>
            {
                options.ReportApiVersions = true;
                options.AssumeDefaultVersionWhenUnspecified = true;
                options.DefaultApiVersion = ApiVersioningConstants.ApiVersionDefault;
                options.ApiVersionReader = new UrlSegmentApiVersionReader();
            });

            apiVersioning.AddApiExplorer(options =>
            {
                // Group names such as "v1" for version 1.0 or "v2.1" for 2.1 become the Swagger
                // document names used in the Swagger UI endpoints further down.
                options.GroupNameFormat = @"'v'VVV";
                // Replaces the version route parameter with the concrete version in documented
                // paths.
                options.SubstituteApiVersionInUrl = true;
            });
            // Added as IConfigureOptions, so ConfigureSwaggerOptions runs when SwaggerGenOptions
            // are built, after the API explorer above is available.
            services.AddTransient<IConfigureOptions<SwaggerGenOptions>, ConfigureSwaggerOptions>();

            services.AddDatabaseDataProtection();

            // Setup Messaging -------------------------------------------------------
            services.AddEventHubMessaging();

            // Registers the key provider, the current and legacy protectors, and the service built
            // on them, each as a singleton.
            services.AddSingleton<IKeyProvider, ConfigFileKeyProvider>();
            services.AddSingleton<IDataProtector, DefaultDataProtector>();
            services.AddSingleton<ILegacyDataProtector, LegacyDataProtector>();
            services.AddSingleton<IDataProtectionService, DefaultDataProtectionService>();

            services.AddSingleton<IContextPropertiesProvider, ConfigurationContextPropertiesProvider>();
            services.AddSingleton<IAggregatedConfigService, AggregatedConfigService>();

            // Separate factories are registered for multi-node synchronization and for
            // synchronization within one process; callers choose by interface.
            services.AddSingleton<ISynchronizerFactory, MultiNodeSynchronizerFactory>();
            services.AddSingleton<IInProcessSynchronizerFactory, SemaphoreSlimSynchronizerFactory>();

            services.AddTransient<IDatabaseTablesProvider, DatabaseTablesProvider>();

            // The provider gets a delegate that creates a new DbTransactionStrategy each time it
            // is invoked, plus a null last argument.
            services.AddUnitOfWorkProvider<AppUnitOfWorkProvider>(sp =>
            {
                var databaseConfiguration = sp.GetRequiredService<IOptions<DatabaseConfiguration>>();
                var contextPropertiesProvider = sp.GetRequiredService<IContextPropertiesProvider>();

                return new AppUnitOfWorkProvider(databaseConfiguration, contextPropertiesProvider, () => new DbTransactionStrategy(), null);
            });

            services.AddCustomHealthChecks();
            services.AddScoped<ISqlCommandExecutor, SqlCommandExecutor>();

            // The filter is scoped, so a new instance is built per request scope. The same sunset
            // time is passed for both of its time arguments.
            services.AddScoped(sp => new ApiSunsetFilterAttribute(
                sp.GetRequiredService<IOptions<PlatformConfiguration>>(), ApiSunsetTime, ApiSunsetTime));

            services.AddMemoryCache();

            services.AddTransient<IHeartBeatManager, HeartBeatManager>();
        }

        /// <summary>
        /// Gets the migration configuration, which includes a tenant key that the migration configuration should target.
        /// </summary>
        /// <returns>The migration configuration.</returns>
        private MigrationSettings GetMigrationConfiguration()
        {
            // The migration target tenant key comes from the identity server configuration's
            // default tenant.
            var identityServerConfiguration = _configuration.GetConfig<IdentityServerConfiguration>();
            var migrationSettings = new MigrationSettings
            {
                DefaultTenantKey = identityServerConfiguration.GetDefaultTenantKey()
            };
            return migrationSettings;
        }

        /// <summary>
        /// Configures the app.
        /// </summary>
        /// <param name="app">The application builder.</param>
        /// <param name="env">The environment.</param>
        /// <param name="serviceProvider">The service provider.</param>
        public void Configure(IApplicationBuilder app, IWebHostEnvironment env, IServiceProvider serviceProvider)
        {
            // Options are resolved from the built provider, so they reflect the bindings made in
            // ConfigureServices.
            var swaggerDocConfiguration = serviceProvider.GetRequiredService<IOptions<SwaggerDocConfiguration>>();
            var basicConfiguration = serviceProvider.GetRequiredService<IOptions<BasicConfiguration>>();
            var platformConfiguration = serviceProvider.GetRequiredService<IOptions<PlatformConfiguration>>();
            var tmhTelemetryConfiguration = serviceProvider.GetRequiredService<IOptions<TmhTelemetryConfiguration>>();
            var applicationConfiguration = serviceProvider.GetRequiredService<IOptions<ApplicationConfiguration>>();

            // For example, with ContentRootPath "/app" outside the local environment this yields
            // "/app/Content/index.html". The string is later compared for equality with the served
            // file path in GetStaticFileOptions.
            var defaultPageFilePath = Path.Combine(Path.Combine(_environment.ContentRootPath, GetWebContentRootPath(_environment)), DefaultPage);

            var isGatewayEnabled = platformConfiguration.Value.IsGatewayEnabled();

            // Retry settings are initialized before any middleware handles a request.
            Retry.Initialize(applicationConfiguration);

            // Runs first so that every later middleware, including telemetry, sees the operation
            // context.
            app.UseRequestOperationContext();

            app.UseTmhTelemetry(tmhTelemetryConfiguration.Value);

            if (isGatewayEnabled)
            {
                // Forwarded headers are honored only behind a gateway, and they must be applied
                // before the path base, scheme and routing steps below read the request.
                app.UseUiForwardedHeaders(options =>
                {
                    options.ForwardedHeaders =
                        UiForwardedHeaders.XForwardedFor |
                        UiForwardedHeaders.XForwardedProto |
                        UiForwardedHeaders.XForwardedHost |
                        UiForwardedHeaders.XForwardedPathBase;

                    // Clearing the lists keeps only the proxies named in configuration.
                    options.KnownProxies.Clear();
                    options.KnownNetworks.Clear();

                    var knownProxies = platformConfiguration.Value.KnownProxies;
                    if (!string.IsNullOrWhiteSpace(knownProxies))
                    {
                        foreach (var knownProxy in knownProxies
                                     .Split(';', StringSplitOptions.RemoveEmptyEntries)
                                     .Select(IPAddress.Parse))
                        {
                            options.KnownProxies.Add(knownProxy);
                        }
                    }
                });
            }

            // Add path base if the application is not deployed at root directory.
            if (!string.IsNullOrWhiteSpace(basicConfiguration.Value.ApplicationPathBase))
            {
                // Moves the configured prefix from Path to PathBase, so routing and static files
                // match paths without it.
                app.UsePathBase(basicConfiguration.Value.ApplicationPathBase);
            }

            app.UseCors();

            // Unhandled exceptions from later middleware are re-executed against "/error". This
            // includes the not-found exception thrown by the index.html fallback further down.
            app.UseExceptionHandler("/error");

            app.UseRequestLocalization();

            app.Use(async (context, next) =>
            {
                // Sets the scheme on every request to the configured value. It runs after
                // forwarded headers, so it overrides any X-Forwarded-Proto value for everything
                // that follows.
                context.Request.Scheme = basicConfiguration.Value.RequestScheme;

                await next(); // Call the next middleware in the pipeline.
            });

            // Must precede the static-file middleware, because it only rewrites directory requests
            // to a default file name, which the next middleware then serves.
            app.UseDefaultFiles();

            // Uses the options from GetStaticFileOptions, so index.html is sent with
            // Cache-Control: no-store.
            app.UseSpaStaticFiles(GetStaticFileOptions(defaultPageFilePath));

            if (env.IsDevelopment())
            {
                // Added after the exception handler, so in development it sits nearer the
                // endpoints and catches their exceptions first.
                app.UseDeveloperExceptionPage();
            }

            // Authentication and authorization sit between UseRouting and UseEndpoints, so
            // authorization can read the selected endpoint's metadata.
            app.UseRouting();
            app.UseAuthentication();
            app.UseAuthorization();

            // Placed after authentication so the operation context can use the authenticated user.
            app.UseApiAuthenticatedOperationContext();

            app.UseCustomHealthChecks();

            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllers();
            });

            app.UseSignalR(serviceProvider);

            // Added before UseSwagger so it runs ahead of the Swagger document middleware.
            app.UseSwaggerAuthorized(swaggerDocConfiguration.Value);
            app.UseSwagger();

            var provider = app.ApplicationServices.GetRequiredService<IApiVersionDescriptionProvider>();
            app.UseSwaggerUI(c =>
            {
                // Lists newest versions first. For example, group "v2" becomes endpoint
                // "../swagger/v2/swagger.json" labeled "V2". The relative path keeps it working
                // under a path base.
                provider.ApiVersionDescriptions
                    .OrderByDescending(x => x.ApiVersion)
                    .ForEach(description =>
                        c.SwaggerEndpoint(
                            $"../swagger/{description.GroupName}/swagger.json",
                            description.GroupName.ToUpperInvariant()));
            });

            // When a gateway or path base is in use and routing matched no endpoint, this branch
            // answers the request with index.html. Client-side routes like "/projects/5" therefore
            // load the front end. Run ends the branch, so those requests never reach UseSpa.
            app.UseWhen(
                context =>
                    (isGatewayEnabled || !string.IsNullOrWhiteSpace(basicConfiguration.Value.ApplicationPathBase)) &&
                    context.GetEndpoint() == null,
                appBuilder =>
                {
                    appBuilder.Use((context, next) =>
                    {
                        // The rewritten path is what later code in this branch sees; the file
                        // actually sent is chosen by defaultPageFilePath.
                        context.Request.Path = "/index.html";
                        return next();
                    });

                    appBuilder.Run(async context =>
                    {
                        var fi = new FileInfo(defaultPageFilePath);
                        if (fi.Exists)
                        {
                            // Headers can only change before the response starts, so status,
                            // content type and no-store are set only in that case.
                            if (!context.Response.HasStarted)
                            {
                                context.Response.ContentType = "text/html";
                                context.Response.StatusCode = 200;
                                context.Response.Headers.Add(HeaderNames.CacheControl, "no-store");
                            }

                            // The physical file is wrapped with the request's PathBase string
                            // before being sent, and the response is then completed.
                            await context.Response.SendFileAsync(
                                new DefaultPageFileInfo(new Microsoft.Extensions.FileProviders.Physical.PhysicalFileInfo(fi), context.Request.PathBase.ToString()));

                            await context.Response.CompleteAsync();
                        }
                        else
                        {
                            // Goes to the "/error" handler registered earlier.
                            throw new CustomNotFoundException("Page index.html could not be found");
                        }
                    });
                });

            // UseSpa is the final catch-all for requests nothing earlier handled. It serves the
            // default page with the same no-store options.
            app.UseSpa(spa =>
            {
                spa.Options.DefaultPageStaticFileOptions = GetStaticFileOptions(defaultPageFilePath);
            });
        }

        /// <summary>
        /// Builds new options on each call. Only a file whose physical path equals
        /// defaultPageFilePath exactly gets no-store, so other static files keep their normal
        /// caching.
        /// </summary>
        private StaticFileOptions GetStaticFileOptions(string defaultPageFilePath)
        {
            var staticFileOptions = new StaticFileOptions
            {
                OnPrepareResponse = ctx =>
                {
                    if (ctx.File.PhysicalPath == defaultPageFilePath)
                    {
                        ctx.Context.Response.Headers.Add(HeaderNames.CacheControl, "no-store");
                    }
                }
            };
            return staticFileOptions;
        }

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <returns></returns>
        private string GetConnectionString() => _configuration.GetConfig<DatabaseConfiguration>().ConnectionStrings.TestManagementHub;

        /// <summary>
        /// Gets the swagger endpoint.
        /// </summary>
        /// <returns></returns>
        private string GetSwaggerEndpoint() => _configuration.GetConfig<BasicConfiguration>().Endpoint.CombineAsUrlPath(@"swagger/index.html");

        /// <summary>
        /// Gets the authentication endpoint.
        /// </summary>
        /// <returns></returns>
        private string GetAuthenticationEndpoint() => "/api/userauth/authenticate";

        /// <summary>
        /// Gets the migration tags.
        /// </summary>
        /// <returns></returns>
        private string[] GetMigrationTags() => _configuration.GetConfig<MigrationConfiguration>().Tags;

        /// <summary>
        /// Gets the enable automatic migrations.
        /// </summary>
        /// <returns></returns>
        private bool GetEnableAutomaticMigrations() => _configuration.GetConfig<BasicConfiguration>().EnableAutomaticMigrations;

        /// <summary>
        /// Provides the root path of the web content
        /// </summary>
        /// <returns></returns>
        private string GetWebContentRootPath(IWebHostEnvironment environment)
        {
            // When environment.IsLocal() is true, files come from the front-end build folder
            // "../Frontend/dist" next to the content root; otherwise they come from "Content".
            return environment.IsLocal() ? $"..{Path.DirectorySeparatorChar}Frontend{Path.DirectorySeparatorChar}dist" : "Content";
        }
    }
}
