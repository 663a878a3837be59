using System;
using System.IO;
using System.Net.Http;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.AutomationSolutions;
using UiPath.Orchestrator.Helpers;
using UiPath.Orchestrator.Startup;
using UiPath.Services.ClientAuthenticationModule;
using Xunit;

namespace Enterprise.Tests.P248
{
    public class StartupExtensionsTests
    {
        private sealed class WebRoot : IWebHostEnvironment, IDisposable
        {
            public WebRoot() => Directory.CreateDirectory(Path.Combine(WebRootPath, "dist"));
            public string WebRootPath { get; set; } = Path.Combine(Path.GetTempPath(), "p248-" + Guid.NewGuid().ToString("N"));
            public IFileProvider WebRootFileProvider { get; set; }
            public string ApplicationName { get; set; }
            public IFileProvider ContentRootFileProvider { get; set; }
            public string ContentRootPath { get; set; }
            public string EnvironmentName { get; set; }
            public void Dispose() => Directory.Delete(WebRootPath, true);
        }

        private static IFrontEndAssetResolver Resolver(IWebHostEnvironment env)
        {
            var services = new ServiceCollection().AddSingleton(env).AddSingleton<ILoggerFactory>(NullLoggerFactory.Instance);
            services.AddFrontEndHelpers();
            return services.BuildServiceProvider().GetRequiredService<IFrontEndAssetResolver>();
        }

        [Fact]
        public void FrontEndAssets_ResolveToTheBuiltFileNames_FromTheBuildMetadata()
        {
            using var env = new WebRoot();
            File.WriteAllText(Path.Combine(env.WebRootPath, "dist", "build-metadata.json"),
                "{\"assets\":[\"mainframe.1.js\",\"Main.abc123.JS\",\"main.def456.css\"]}");
            var resolver = Resolver(env);

            Assert.Equal("/Main.abc123.JS", resolver.GetPath("main", "js"));
            Assert.Equal("/main.def456.css", resolver.GetPath("main", "css"));
            Assert.Equal("/vendor.js", resolver.GetPath("vendor", "js"));
        }

        [Fact]
        public void FrontEndAssets_WithoutBuildMetadata_UseThePlainNames()
        {
            using var env = new WebRoot();

            Assert.Equal("/main.js", Resolver(env).GetPath("main", "js"));
        }

        [Fact]
        public void IISOptions_LeaveSignInToTheCookiesAndLiftTheBodyLimit()
        {
            var options = new ServiceCollection().ConfigureIISOptions().BuildServiceProvider().GetRequiredService<IOptions<IISServerOptions>>().Value;

            Assert.False(options.AutomaticAuthentication);
            Assert.Null(options.MaxRequestBodySize);
            Assert.True(options.AllowSynchronousIO);
        }

        [Fact]
        public void AutomationSolutionsClient_HasTheConfiguredTimeout_AndSignsInForTheSolutionsScope()
        {
            var services = new ServiceCollection().AddLogging();
            services.Configure<AutomationSolutionsOptions>(o =>
            {
                o.TimeoutSeconds = 42;
                o.Authority = "identity";
                o.TokenIssuerUrl = new Uri("http://localhost/identity/");
                o.S2SClientId = "orchestrator";
                o.S2SClientSecret = "secret";
            });
            services.AddAutomationSolutions();
            var provider = services.BuildServiceProvider();

            Assert.Equal(TimeSpan.FromSeconds(42), provider.GetRequiredService<IHttpClientFactory>().CreateClient("AUTOMATION_SOLUTIONS_S2S_CLIENT").Timeout);
            HttpMessageHandler handler = provider.GetRequiredService<IHttpMessageHandlerFactory>().CreateHandler("AUTOMATION_SOLUTIONS_S2S_CLIENT");
            while (handler is DelegatingHandler delegating)
                handler = delegating.InnerHandler;
            var primary = Assert.IsType<UiPathHttpMessageHandler>(handler);
            Assert.Equal("AutomationSolutions", primary.Configuration.Scopes);
            Assert.Equal(new Uri("http://localhost/identity/"), primary.Configuration.BaseUrl);
            Assert.Equal("orchestrator", primary.ClientCredentials.ClientId);
        }
    }
}
