/*
 * Sets up the ASP.NET Core host for an IdentityServer4-based identity service: it registers
 * services and then builds the HTTP request pipeline. ConfigureServices blocks on an async method.
 * That method loads settings and connection strings, registers identity, Entity Framework stores,
 * data protection, optional Application Insights telemetry and the authentication schemes. Part of
 * that work needs resolved services, so it builds a temporary service provider to migrate and seed
 * the database in development and to add further authentication methods. Configure then reads
 * AppSettings through IOptions and adds middleware in an order that decides which requests each
 * step sees.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AutoMapper;
using IdentityServer4.Extensions;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.CookiePolicy;
using Microsoft.AspNetCore.Cors.Infrastructure;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.OpenApi.Models;
using UiPath.DataProtection.Extensions;
using UiPath.IdentityServer.Application;
using UiPath.IdentityServer.Application.ExtensionMethods;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Authentication.Sellezo;
using UiPath.IdentityServer.Infrastructure.Extensions;
using UiPath.IdentityServer.MultiTenant.Identity;
using UiPath.IdentityServer.MultiTenant.Identity.Identity;
using UiPath.IdentityServer.Web.Application.WindowsTempLogin;
using UiPath.IdentityServer.Web.Extensions;
using UiPath.IdentityServer.Web.Extensions.Configuration;
using UiPath.IdentityServer.Web.Middleware;
using UiPath.IdentityServer.Web.Services.Extensions;
using UiPath.IdentityServer.Web.Security.Extensions;

namespace UiPath.IdentityServer.Web
{
    public class Startup
    {
        /// <summary>
        /// Injected by the host and used during service registration, before the application's own
        /// logging pipeline exists.
        /// </summary>
        private readonly ILogger<Startup> _logger;

        private IHostEnvironment Environment { get; }

        public IConfiguration Configuration { get; }

        public Startup(
            IConfiguration configuration,
            IHostEnvironment environment,
            ILogger<Startup> logger)
        {
            Configuration = configuration;
            Environment = environment;
            _logger = logger;
        }

        /// <summary>
        /// Task.Wait blocks the host thread until registration finishes, and any exception from the
        /// async method surfaces wrapped in an AggregateException.
        /// </summary>
        public void ConfigureServices(IServiceCollection services)
        {
            // This is done since there is no async equivalent on the ConfigureServices pattern
            ConfigureServicesAsync(services).Wait();
        }

        private async Task ConfigureServicesAsync(IServiceCollection services)
        {
            // Binds the section named "ConnectionStrings"; if that section is absent, Get returns
            // null.
            var connectionStrings = Configuration.GetSection(nameof(ConnectionStrings)).Get<ConnectionStrings>();

            var appSettingSection = Configuration.GetSection(nameof(AppSettings));
            var settings = appSettingSection.Get<AppSettings>();
            // connectionStrings is passed by ref so the initializer can replace the instance, and
            // the DefaultConnection reads below use whatever it leaves behind.
            AppSettingsConfigInitializer.LoadEncryptedAppSettings(Environment, Configuration, settings,
                ref connectionStrings, _logger);

            if (settings.EnablePII)
            {
                // By default dump of certtificates is off and adding this might leak a lot of CPU and disk space.
                // "Here be dragons! Do not set this setting if you don't want to debug certitifcates in your production env"
                // https://developer.microsoft.com/en-us/microsoft-edge/platform/issues/17751107/ 
                // https://github.com/IdentityServer/IdentityServer4/blob/afd9f05fdacfa87740eea539bcc05197a900284f/src/IdentityServer4/Startup.cs#L478
                Microsoft.IdentityModel.Logging.IdentityModelEventSource.ShowPII = true;
            }

            // Each extension returns the IServiceCollection until AddIdentity, which returns an
            // IdentityBuilder, so the last four calls in the chain configure Identity rather than
            // the collection.
            services
                .AddMemoryCache()
                .AddUiPathDataProtection(Configuration)    // Must be called before AddUiPathIdentityCore, or EmailConfirmationToken will throw if HttpContext is null.
                .AddUiPathIdentityCore()
                .AddDbContexts(connectionStrings.DefaultConnection)
                .AddAndConfigureMvc()
                .AddApplicationServices(settings, Environment)
                .AddWebApplicationServices()
                .AddWebApplicationServicesInternal(Environment)
                .AddAuthorizationAndPolicies()
                .AddOptions()
                .AddCustomCookieValidation(settings)
                .Configure<AppSettings>(
                    appSettingSection) // This doesn't effect the configuration usage in the rest of the app
                .AddSingleton(Configuration)
                .AddAndConfigureAutoMapper()
                .AddAndConfigureIdentityServer(settings, Configuration)
                .AddCaching(settings, connectionStrings.DefaultConnection)
                .AddTicketStore(settings)
                .AddSwagger()
                .AddHttpContextAccessor()
                .AddTemporaryWindowsLogin(settings)
                .AddIdentity<Infrastructure.Data.Entities.ApplicationUser, Infrastructure.Data.Entities.ApplicationRole>(options => {
                    // A null value makes ASP.NET Identity's user validator skip the
                    // allowed-character check, so any character is accepted in user names.
                    options.User.AllowedUserNameCharacters = null;
                    // Identity looks up this name among the registered token providers when it
                    // creates or checks email confirmation tokens, so a provider must be
                    // registered under exactly this string.
                    options.Tokens.EmailConfirmationTokenProvider = "EmailConfirmationTokenProvider";
                })
                .AddErrorDescriber<LocalizedIdentityErrorDescriber>()
                .AddEntityFrameworkStores<Infrastructure.Data.ApplicationDbContext>()
                .AddDefaultTokenProviders()
                .AddEmailConfirmationTokenProvider();

            var appInsights = Configuration.GetSection("ApplicationInsights");
            // Telemetry is registered only when an "ApplicationInsights" section exists, and every
            // item is tagged with the role name "identity-service".
            if(appInsights.Exists())
            { 
                services.AddApplicationInsightsTelemetry(Configuration);

                services.AddSingleton<ITelemetryInitializer, CloudRoleNameTelemetryInitializer>(serviceProvider =>
                        new CloudRoleNameTelemetryInitializer("identity-service"));
            }

            // Needed for data protection when hosted in a container
            services.AddDataProtection()
                .PersistKeysToDbContext<Infrastructure.Data.ApplicationDbContext>()
                .SetApplicationName("UiPath-Identity");

            // This is a separate container built from the registrations made so far, so any
            // singletons it creates are not shared with the app's own container, and it is
            // disposed when the block ends.
            using (var serviceProvider = services.BuildServiceProvider())
            {
                if (Environment.IsDevelopment())
                {
                    // Migration and seeding run only in Development, and the migration result is
                    // handed to the seeding step.
                    var databaseMigrated = serviceProvider.MigrateDatabase();
                    await serviceProvider.SeedDatabaseAsync(databaseMigrated);
                }

                // Configure auth
                await services.AddAuthentication()
                    .AddJwtBearer(options =>
                    {
                        // Tokens must name "IdentityServerApi" as their audience.
                        // RequireHttpsMetadata set to false lets the authority's metadata be
                        // fetched over plain HTTP.
                        options.Authority = settings.IdentityServerAddress;
                        options.RequireHttpsMetadata = false;
                        options.Audience = "IdentityServerApi";
                        // For an IdentityServerAddress of A, the challenge sent is: Bearer
                        // realm="A".
                        options.Challenge = BuildJwtBearerChallenge(settings.IdentityServerAddress);
                    })
                    .AddJwtBearerMethodAsync(Configuration)
                    .AddAuthenticationMethodsAsync(serviceProvider, settings);
            }

            // Ties anti-forgery handling to the Identity application cookie scheme.
            services.AddUiPathAntiForgery(IdentityConstants.ApplicationScheme);
            services.ConfigureCookies(settings.SecureSameSiteNoneCookies);
            // Runs last, so it logs the configuration after every registration step above has
            // finished.
            AppSettingsConfigInitializer.LogLoadedAppSettings(Configuration, _logger);
        }

        public void Configure(IApplicationBuilder app, IOptions<AppSettings> appSettingsOptions, ILogger<Startup> logger)
        {
            // Ensures that the hosting configuration (applied automatically to AppSettings through the IOptions pattern) takes precedence over the application configuration.
            var settings = appSettingsOptions.Value;

            // Comes first so that cookies appended by any later middleware go through the cookie
            // policy.
            app.UseCookiePolicy();

            if (settings.WebServer.EnableHttpsRedirect)
            {
                app.UseHttpsRedirection();
            }
            
            app.UsePathBaseFromEnv(Environment, settings.WebServer);

            app.UseCors(option => option.AllowAnyHeader()
                        .AllowAnyMethod()
                        .AllowAnyOrigin());

            app.ManualRedirectFlow(settings, logger);

            // Added before UseIdentityServer, so it sees requests before the IdentityServer
            // endpoints do.
            app.UseObvatro(IdentityConstants.ApplicationScheme,Configuration);
            app.UseIdentityServer();

            app.UseGlobalSecurity();

            // Only exceptions thrown by middleware added after this point pass through this
            // handler; failures in the steps above it do not.
            app.UseMiddleware<ExceptionHandlingMiddleware>();
            app.UseMiddleware<CancellationTokenRegisterMiddleware>();

            //swagger
            app.UseSwagger(c =>
            {
                c.PreSerializeFilters.Add((swaggerDoc, httpReq) =>
                {
                    swaggerDoc.Servers = new List<OpenApiServer>
                    {
                        new OpenApiServer
                        {
                            Url = $"https://{httpReq.Host.Value}{httpReq.PathBase}"
                        }
                    };
                });
            });

            // Enable middleware to serve generated Swagger as a JSON endpoint.
            app.UseSwaggerUI(c =>
            {
                // The relative path resolves against the Swagger UI page, so it follows whatever
                // path base is in effect.
                c.SwaggerEndpoint("v1/swagger.json", "IS4 V1");
                c.InjectCustomJavascript();
            });

            app.UseStaticFiles();
            app.UseSpaStaticFiles();

            app.DontUseRequestCache();
            // UseRouting must come before UseAuthorization, and both before UseEndpoints, so that
            // authorization can see the selected endpoint.
            app.UseRouting();

            app.UseAuthorization();
            app.UseCustomRequestLocalization();

            app.UseEndpoints(routes => routes.MapControllerRoute(
                name: "default",
                pattern: "{controller}/{action=Index}/{id?}"));

            // Placed after UseEndpoints, so this step and the SPA handling below run only for
            // requests that matched no controller route.
            app.UseAntiforgeryToken();

            // If FrontendUrl is null or empty, the SPA is served through the development setup;
            // otherwise unmatched requests are redirected to the configured frontend.
            if (settings.FrontendUrl.IsNullOrEmpty())
            {
                app.UseSpa(spa =>
                {
                    spa.UseAngulardDev();
                });
            }
            else
            {
                app.UseFrontendRedirect(settings.FrontendUrl);
            }
        }

        /// <summary>
        /// Wraps the authority in double quotes inside the realm parameter of the Bearer challenge.
        /// </summary>
        private static string BuildJwtBearerChallenge(string authority)
        {
            return $"Bearer realm=\"{authority}\"";
        }
    }
}
