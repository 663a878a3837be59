using System;
using System.Activities;
using System.Activities.DesignViewModels;
using System.Activities.Statements;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Designer.BackEnd;
using Enterprise.Tests.P036;
using Microsoft.AspNetCore.Http;
using UiPath.Activities.Api.Base;
using UiPath.Activities.System.CredentialManager.OrchestratorClient;
using UiPath.Activities.System.Programming.String;
using UiPath.Activities.System.Statements.Factories;
using UiPath.Core.Activities;
using UiPath.Orchestrator.Api;
using UiPath.Orchestrator.Client.Models;
using UiPath.Shared.Orchestrator;
using Xunit;

namespace Enterprise.Tests.P278
{
    public class SystemActivitiesViewModelsTests
    {
        /// <summary>A server on this machine that answers each request with the handler's status, headers and body.</summary>
        private sealed class Server : IAsyncDisposable
        {
            private LoopbackHttpServer _server;
            public readonly List<(string Method, string Url, string Authorization, string Folder, string Body)> Requests = new();

            public static async Task<Server> StartAsync(Func<HttpRequest, (int Status, string Body, string Header)> handler)
            {
                var server = new Server();
                server._server = await LoopbackHttpServer.StartAsync(async context =>
                {
                    var request = context.Request;
                    var body = await new StreamReader(request.Body).ReadToEndAsync();
                    lock (server.Requests)
                        server.Requests.Add((request.Method, request.Path + request.QueryString, request.Headers["Authorization"], request.Headers["X-UIPATH-OrganizationUnitId"], body));
                    var (status, answer, header) = handler(request);
                    context.Response.StatusCode = status;
                    if (header != null)
                        context.Response.Headers["api-supported-versions"] = header;
                    context.Response.ContentType = "application/json";
                    await context.Response.WriteAsync(answer ?? "");
                });
                return server;
            }

            public string Url => _server.Url;

            public ValueTask DisposeAsync() => _server.DisposeAsync();
        }

        private sealed class AccessProvider : IAccessProvider
        {
            private readonly string _url;
            public AccessProvider(string url) => _url = url;
            public Task<string> GetResourceUrl(string scope) => Task.FromResult(scope == "orchestrator" ? _url : null);
            public Task<string> GetAccessToken(string scope, bool force = false) => Task.FromResult(force ? "fresh" : "cached");
        }

        private sealed class NoServices : IDesignServices
        {
            private readonly object _service;
            public NoServices(object service = null) => _service = service;
            public T GetService<T>() => _service is T service ? service : default;
        }

        /// <summary>An activity in the designer: its properties' values by name.</summary>
        private sealed class Model : System.Activities.Presentation.Model.ModelItem
        {
            public readonly Dictionary<string, object> Values = new();
            public override Type ItemType => typeof(object);
            public override System.Activities.Presentation.Model.ModelPropertyCollection Properties => new PropertyCollection(this);
            public override object GetCurrentValue() => this;

            private sealed class PropertyCollection : System.Activities.Presentation.Model.ModelPropertyCollection
            {
                private readonly Model _model;
                public PropertyCollection(Model model) => _model = model;
                public override System.Activities.Presentation.Model.ModelProperty this[string name] => new Property(_model, name);
                public override IEnumerator<System.Activities.Presentation.Model.ModelProperty> GetEnumerator() => _model.Values.Keys.Select(k => this[k]).GetEnumerator();
            }

            private sealed class Property : System.Activities.Presentation.Model.ModelProperty
            {
                private readonly Model _model;
                public Property(Model model, string name) { _model = model; Name = name; }
                public override string Name { get; }
                public override Type PropertyType => typeof(object);
                public override bool IsBrowsable => true;
                public override System.ComponentModel.AttributeCollection Attributes => System.ComponentModel.AttributeCollection.Empty;
                public override System.Activities.Presentation.Model.ModelItem Value => null;
                public override object ComputedValue => _model.Values.GetValueOrDefault(Name);
                public override System.Activities.Presentation.Model.ModelItem SetValue(object value) { _model.Values[Name] = value; return null; }
            }
        }

        private const string Folders = "{\"Count\":3,\"PageItems\":[" +
            "{\"Id\":3,\"DisplayName\":\"Sales\",\"FullyQualifiedName\":\"Shared/Sales\"}," +
            "{\"Id\":1,\"DisplayName\":\"Ann's workspace\",\"FullyQualifiedName\":\"Ann's workspace\",\"IsPersonal\":true}," +
            "{\"Id\":2,\"DisplayName\":\"Finance\",\"FullyQualifiedName\":\"Shared/Finance\"}]}";

        [Fact]
        public async Task Editing_the_separator_picks_its_name_or_custom()
        {
            var vm = new TextToLeftRightViewModel();
            await vm.InitializeAsync();

            vm.Separator.Value = new InArgument<string>(",");
            await vm.AcceptChangesAsync();
            Assert.Equal(TextToLeftRight.DefaultSeparators.Comma, vm.SeparatorKey.Value);

            vm.Separator.Value = new InArgument<string>("#");
            await vm.AcceptChangesAsync();
            Assert.Equal(TextToLeftRight.DefaultSeparators.Custom, vm.SeparatorKey.Value);
        }

        [Fact]
        public async Task Time_trigger_builds_the_cron_expression_of_the_chosen_schedule_and_stores_the_time_zone()
        {
            await using var server = await Server.StartAsync(r => (200, "{\"Items\":[{\"Name\":\"UTC\",\"Value\":\"UTC\"}]}", null));
            var model = new Model();
            var vm = new TimeTriggerViewModel(new NoServices(new AccessProvider(server.Url))) { ModelItem = model };
            await vm.InitializeAsync();
            Assert.Equal(TimeTriggerViewModel.TenantTimeZoneId, vm.TimeZone.Value);
            Assert.Equal("/odata/Settings/UiPath.Server.Configuration.OData.GetTimezones", server.Requests.Single().Url);

            vm.Frequency.Value = TimeTrigger.TimeFrequency.Daily;
            vm.DailyRepeat.Value = 2;
            vm.DailyStartingTime.Value = new DateTime(2024, 1, 1, 14, 30, 0);
            vm.TimeZone.Value = "UTC";
            await vm.AcceptChangesAsync();

            Assert.Equal("0 30 14 */2 * ? *", model.Values["CronExpression"]);
            Assert.Equal("UTC", model.Values["TimeZone"]);
        }

        [Fact]
        public async Task Separator_suggestions_match_names_or_the_character_and_store_the_character()
        {
            var builder = new SeparatorDynamicDataSourceBuilder(null);

            await builder.GetDynamicDataSourceAsync("com", 10, 0);
            Assert.Equal(new[] { "Comma" }, builder.SeparatorDataSource.Data);
            await builder.GetDynamicDataSourceAsync(";", 10, 0);
            Assert.Equal(new[] { "SemiColon" }, builder.SeparatorDataSource.Data);
            await builder.GetDynamicDataSourceAsync("", 2, 1);
            Assert.Equal(new[] { "Space", "Tab" }, builder.SeparatorDataSource.Data);

            var item = builder.SeparatorDataSource.CurrentSelection(new InArgument<string>("\t")).Single();
            Assert.Equal("Tab", item.Value);
        }

        [Fact]
        public async Task Folder_picker_lists_the_users_folders_sorted_and_finds_the_personal_workspace()
        {
            await using var server = await Server.StartAsync(r => (200, Folders, null));
            var builder = new FolderPathDynamicDataSourceBuilder(new AccessProvider(server.Url), new NoServices());

            await builder.GetDynamicDataSourceAsync("shared", 10, 0);
            Assert.Equal(new[] { "Shared/Finance", "Shared/Sales" }, builder.FolderDataSource.Data.Select(f => f.FullyQualifiedName));
            await builder.GetDynamicDataSourceAsync("my work", 10, 0);
            Assert.Equal("Ann's workspace", builder.FolderDataSource.Data.Single().FullyQualifiedName);

            // No folder path: the personal workspace; a path names its folder exactly.
            Assert.Equal(1L, await builder.GetFolderIdFromFolderPath(null));
            Assert.Equal(2L, await builder.GetFolderIdFromFolderPath("Shared/Finance"));
            Assert.Null(await builder.GetFolderIdFromFolderPath("shared/finance"));
            Assert.StartsWith("/api/FoldersNavigation/GetAllFoldersForCurrentUser", server.Requests[0].Url);
            Assert.Equal("Bearer cached", server.Requests[0].Authorization);
        }

        [Fact]
        public async Task Asset_picker_asks_the_folder_for_its_assets_and_knows_their_types()
        {
            await using var server = await Server.StartAsync(r => r.Path.Value.StartsWith("/odata/Assets")
                ? (200, "{\"value\":[{\"Name\":\"Token\",\"ValueType\":\"Text\"},{\"Name\":\"Login\",\"ValueType\":\"Credential\"},{\"Name\":\"Limit\",\"ValueType\":\"Integer\"}]}", null)
                : (200, Folders, null));
            var builder = new AssetNameDynamicDataSourceBuilder(new AccessProvider(server.Url), new NoServices(), "Shared/Sales", a => a.ValueType != AssetDtoValueType.Credential);

            await builder.GetDynamicDataSourceAsync("", 10, 0);

            Assert.Equal(new[] { "Limit", "Token" }, builder.AssetNameDataSource.Data.Select(a => a.Name));
            Assert.Equal(AssetDtoValueType.Credential, builder.GetAssetType("Login"));
            Assert.Equal("3", server.Requests.Single(r => r.Url.StartsWith("/odata/Assets")).Folder);

            var unfiltered = new AssetNameDynamicDataSourceBuilder(new AccessProvider(server.Url), new NoServices(), "Shared/Sales");
            await unfiltered.GetDynamicDataSourceAsync("", 10, 0);
            Assert.Equal(new[] { "Limit", "Login", "Token" }, unfiltered.AssetNameDataSource.Data.Select(a => a.Name));
        }

        [Fact]
        public async Task Sort_column_menu_switches_from_a_set_column_name_to_another_selector()
        {
            var vm = new SortDataTableViewModel { ModelItem = new Model() };
            await vm.InitializeAsync();
            vm.ColumnName.Value = new InArgument<string>("Name");

            var toDataColumn = vm.ColumnName.GetMenuActions()[0];
            await toDataColumn.Handler(toDataColumn);

            Assert.True(vm.DataColumn.IsVisible);
            Assert.False(vm.ColumnName.IsVisible);
            Assert.Null(vm.ColumnName.Value);
        }

        [Fact]
        public async Task A_server_that_is_down_gives_an_empty_list()
        {
            var builder = new FolderPathDynamicDataSourceBuilder(new AccessProvider("http://127.0.0.1:1"), new NoServices());

            await builder.GetDynamicDataSourceAsync("", 10, 0);

            Assert.Empty(builder.FolderDataSource.Data);
        }

        [Fact]
        public async Task Signed_requests_ask_for_a_new_token_once_when_refused()
        {
            await using var server = await Server.StartAsync(r => r.Headers["Authorization"] == "Bearer fresh" ? (200, "{}", null) : (401, "", null));
            var context = new OrchestratorRequestContext { AccessProvider = new AccessProviderFactory().CreateAccessProvider(new AccessProvider(server.Url)) };
            using var client = HttpClientFactory.Create(5000, context);

            var response = await client.GetAsync(server.Url + "/odata/Folders");

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal(new[] { "Bearer cached", "Bearer fresh" }, server.Requests.Select(r => r.Authorization));
        }

        [Fact]
        public async Task Robot_asset_is_asked_for_by_name_and_robot_key_in_the_body()
        {
            await using var server = await Server.StartAsync(r => (200, "{\"Name\":\"Token\"}", null));
            var strategy = new GetAssetWithBody(new OrchestratorRequestContext { OrchestratorUri = server.Url, RobotKey = "robot-1" });

            var response = await strategy.Retrieve("Token", CancellationToken.None);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var request = server.Requests.Single();
            Assert.Equal(("POST", "/odata/Assets/UiPath.Server.Configuration.OData.GetRobotAssetByNameForRobotKey"), (request.Method, request.Url));
            Assert.Contains("\"assetName\": \"Token\"", request.Body);
            Assert.Contains("\"robotKey\": \"robot-1\"", request.Body);
        }

        [Fact]
        public async Task Supported_api_versions_come_from_the_servers_header()
        {
            await using var server = await Server.StartAsync(r => (200, "", r.Path.Value == "/odata/$metadata" ? "15.0, 16.0" : null));
            var getter = new OrchestratorVersionGetter();

            Assert.Equal(new[] { new Version(15, 0), new Version(16, 0) }, await getter.GetSupportedApiVersions(server.Url, 0, CancellationToken.None));

            await using var refusing = await Server.StartAsync(r => (500, "{\"message\":\"down\"}", "15.0"));
            Assert.Null(await getter.GetSupportedApiVersions(refusing.Url, 0, CancellationToken.None));
        }

        [Fact]
        public void Remove_from_collection_factory_takes_collections_and_builds_the_activity_for_their_items()
        {
            var factory = new RemoveFromCollectionFactory((value, type) => new InArgument<ICollection<int>>(new List<int> { int.Parse(value) }));
            var required = factory.GetRequiredProperties().Single();

            Assert.True(required.IsTypeCompatible(typeof(List<int>)));
            Assert.False(required.IsTypeCompatible(typeof(string)));
            var activity = factory.Create(new CreateActivityContext(new[] { ("4", typeof(List<int>)) }));
            Assert.IsType<RemoveFromCollection<int>>(activity);
        }
    }
}
