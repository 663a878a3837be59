using System;
using System.IO;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Platform.Logging.Abstractions;
using UiPath.Platform.Service.ExceptionHandling;
using Xunit;

namespace Enterprise.Tests.P407
{
    public class ExceptionHandlingMiddlewareTests
    {
        private class SubPartitionNotActiveException : PartitionNotActiveException
        {
            public SubPartitionNotActiveException(string message) : base(message) { }
        }

        // The service's pipeline: the middleware first, then an endpoint that throws.
        private static async Task<(HttpContext Context, JsonElement Body)> Run(Exception thrown, Action<HttpExceptionConfigBuilder> mapping = null)
        {
            var services = new ServiceCollection();
            services.AddLogging();
            services.AddSingleton(typeof(IUiPathLogger<>), typeof(UiPathLogger<>));
            if (mapping != null)
            {
                services.AddHttpExceptionMapping(mapping);
            }
            var provider = services.BuildServiceProvider();
            var app = new ApplicationBuilder(provider);
            app.UseMiddleware<ExceptionHandlingMiddleware>();
            app.Run(_ => thrown == null ? Task.CompletedTask : throw thrown);

            var context = new DefaultHttpContext { RequestServices = provider };
            context.Response.Body = new MemoryStream();
            await app.Build()(context);

            context.Response.Body.Position = 0;
            var text = new StreamReader(context.Response.Body).ReadToEnd();
            return (context, text.Length == 0 ? default : JsonDocument.Parse(text).RootElement);
        }

        [Fact]
        public async Task A_mapped_exception_is_answered_with_its_code_as_json_and_left_for_the_request_log()
        {
            var error = new LedgerException("ledger is gone");

            var (context, body) = await Run(error, b => b.Add<LedgerException>(HttpStatusCode.NotFound));

            Assert.Equal(404, context.Response.StatusCode);
            Assert.Equal("application/json", context.Response.ContentType);
            Assert.Equal("ledger is gone", body.GetProperty("Message").GetString());
            Assert.Equal(404, body.GetProperty("StatusCode").GetInt32());
            Assert.Equal("NotFound", body.GetProperty("StatusDescription").GetString());
            Assert.Same(error, context.Items[LoggingMiddleware.ExceptionKey]);
        }

        [Fact]
        public async Task Without_a_mapping_the_status_marker_on_the_type_decides()
        {
            var (context, body) = await Run(new SingleSignOutRedirectException("signed out"));

            Assert.Equal(440, context.Response.StatusCode);
            Assert.Equal("440", body.GetProperty("StatusDescription").GetString());
        }

        [Fact]
        public async Task The_mapping_wins_over_the_marker()
        {
            var (context, _) = await Run(new CisForbiddenException("no"), b => b.Add<CisForbiddenException>(HttpStatusCode.NotFound));

            Assert.Equal(404, context.Response.StatusCode);
        }

        [Fact]
        public async Task Subclasses_of_marked_or_mapped_types_and_unmarked_errors_get_500()
        {
            var (sub, _) = await Run(new SubPartitionNotActiveException("moved"), b => b.Add<PartitionNotActiveException>(HttpStatusCode.Gone));
            var (plain, body) = await Run(new OrganizationNotFoundException("org 1"));

            Assert.Equal(500, sub.Response.StatusCode);
            Assert.Equal(500, plain.Response.StatusCode);
            Assert.Equal("An unexpected error occurred.", body.GetProperty("Message").GetString());
        }

        [Fact]
        public async Task A_request_without_errors_passes_through()
        {
            var (context, _) = await Run(null);

            Assert.Equal(200, context.Response.StatusCode);
            Assert.False(context.Items.ContainsKey(LoggingMiddleware.ExceptionKey));
        }
    }
}
