using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Interfaces;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.Swagger;
using Swashbuckle.AspNetCore.SwaggerGen;
using UiPath.Extension.Swagger;
using Xunit;

namespace Enterprise.Tests.P410
{
    public class SwaggerExtensionsTests
    {
        public record Item(string Name);

        [Fact]
        public async Task GeneratedDocument_CarriesTheVersionTagAndOnlyJsonContent()
        {
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseTestServer();
            builder.Services.AddEndpointsApiExplorer();
            builder.Services.AddSwaggerGen(options => options
                .WithSwaggerDoc("v1", "Items")
                .WithUiPathStandardVersion("2.1")
                .WithUiPathVersionExtension("2.1")
                .WithUiPathNormalization());
            await using var app = builder.Build();
            app.MapPost("/items", (Item item) => item)
                .Accepts<Item>("application/json", "text/plain")
                .Produces<Item>(StatusCodes.Status200OK, "application/json", "text/xml");
            await app.StartAsync();

            var document = app.Services.GetRequiredService<ISwaggerProvider>().GetSwagger("v1");

            Assert.Equal("Items", document.Info.Title);
            Assert.Equal("2.1", document.Info.Version);
            Assert.Equal("2.1", ((OpenApiString)document.Info.Extensions["x-uipath-version"]).Value);
            var operation = document.Paths["/items"].Operations[OperationType.Post];
            Assert.Equal(new[] { "application/json" }, operation.RequestBody.Content.Keys);
            Assert.Equal(new[] { "application/json" }, operation.Responses["200"].Content.Keys);
        }

        [Fact]
        public void VersionAndTag_ReachOnlyDocumentsRegisteredBefore_AndReplaceAnExistingTag()
        {
            var options = new SwaggerGenOptions();
            options.WithSwaggerDoc("a", "A", "0.1");
            options.SwaggerGeneratorOptions.SwaggerDocs["a"].Extensions = new Dictionary<string, IOpenApiExtension>
            {
                ["x-uipath-version"] = new OpenApiString("old"),
                ["x-other"] = new OpenApiString("kept"),
            };

            options.WithUiPathStandardVersion().WithUiPathVersionExtension();
            options.WithSwaggerDoc("b", "B", "0.2");

            var a = options.SwaggerGeneratorOptions.SwaggerDocs["a"];
            Assert.Equal("1.0.0", a.Version);
            Assert.Equal("1.0.0", ((OpenApiString)a.Extensions["x-uipath-version"]).Value);
            Assert.Equal("kept", ((OpenApiString)a.Extensions["x-other"]).Value);
            var b = options.SwaggerGeneratorOptions.SwaggerDocs["b"];
            Assert.Equal("0.2", b.Version);
            Assert.False(b.Extensions.ContainsKey("x-uipath-version"));
        }

        [Fact]
        public void Filters_DropOtherTypesOnlyWhereExactJsonIsOffered()
        {
            var operation = new OpenApiOperation
            {
                RequestBody = new OpenApiRequestBody
                {
                    Content = { ["application/json; charset=utf-8"] = new(), ["text/plain"] = new() },
                },
                Responses = new OpenApiResponses
                {
                    ["200"] = new OpenApiResponse { Content = { ["application/json"] = new(), ["application/json; charset=utf-8"] = new() } },
                    ["400"] = new OpenApiResponse { Content = { ["text/plain"] = new(), ["text/xml"] = new() } },
                    ["204"] = new OpenApiResponse { Content = null },
                },
            };

            new RequestBodyContentTypeApplicationJson().Apply(operation, null);
            new ResponseContentTypeFilter().Apply(operation, null);
            new RequestBodyContentTypeApplicationJson().Apply(new OpenApiOperation(), null);

            Assert.Equal(2, operation.RequestBody.Content.Count);
            Assert.Equal(new[] { "application/json" }, operation.Responses["200"].Content.Keys);
            Assert.Equal(2, operation.Responses["400"].Content.Count);
            Assert.Null(operation.Responses["204"].Content);
        }
    }
}
