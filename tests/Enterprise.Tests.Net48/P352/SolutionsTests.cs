extern alias WebProjects;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Enterprise.Tests.P070;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.Solutions;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Studio.OnlineServices.Services;
using UiPath.Studio.Solutions.Models;
using UiPath.Studio.Solutions.Services;
using UiPath.Studio.Solutions.ViewModels;
using WebProjects::UiPath.Studio.WebProjects.Models;
using WebProjects::UiPath.Studio.WebProjects.Services;
using Xunit;

namespace Enterprise.Tests.P352
{
    public class SolutionsTests
    {
        private readonly ConnectionSettingsService _settings = new ConnectionSettingsService
        {
            Settings = new OnlineServicesConnectionSettings
            {
                ServerUrl = "https://cloud.example/org/tenant",
                TenantId = "tenant-id",
                OnlineServicesUrls = new OnlineServicesUrls { SolutionsUrl = "solutions_" }
            }
        };
        private readonly UserOperations _user = new UserOperations();
        private readonly ApiClient _api = new ApiClient();
        private readonly WebClient _web = new WebClient();

        private SolutionServiceClientService Service() => new SolutionServiceClientService(_api, _web, _settings, _user);

        [Fact]
        public async Task A_solution_takes_its_resources_from_the_solutions_service_and_its_projects_from_the_web_designer()
        {
            _api.Answers[typeof(SolutionDto)] = new SolutionDto
            {
                Projects = new[] { new SolutionProjectDto { Key = "p1" }, new SolutionProjectDto { Key = "p2" } },
                Resources = new[]
                {
                    new SolutionResourceDto { Key = "r1", Name = "Invoices", Kind = "Queue" },
                    new SolutionResourceDto { Key = null, Name = "Keyless", Kind = "Asset" }
                }
            };
            _web.Solution = new WebSolutionDto
            {
                Id = "s1",
                Name = "Billing",
                Projects = new[] { new ProjectDto { Id = "p1", Name = "Main", Description = "entry" }, new ProjectDto { Id = null, Name = "Draft" } }
            };

            var solution = await Service().GetSolutionAsync("s1");

            var request = Assert.Single(_api.Requests);
            Assert.Equal("https://cloud.example/org/solutions_/api/v1/solutions/s1/entities", request.Uri.ToString());
            Assert.Equal(HttpMethod.Get, request.Method);
            Assert.Equal("tenant-id", request.Headers["X-UIPATH-TenantId"]);
            Assert.Equal("s1", _web.SolutionId);
            Assert.Equal(new[] { "p1", "p2" }, _web.ProjectIds);
            Assert.Equal(("s1", "Billing"), (solution.Id, solution.Name));
            var project = Assert.Single(solution.Projects);
            Assert.Equal(("p1", "Main", "entry"), (project.Id, project.Name, project.Description));
            var resource = Assert.Single(solution.Resources);
            Assert.Equal(("r1", "Invoices", "Queue"), (resource.Id, resource.Name, resource.Kind));
        }

        [Fact]
        public async Task The_calls_fail_before_any_request_without_a_signed_in_user_or_without_settings()
        {
            _user.LoggedIn = false;
            await Assert.ThrowsAsync<InvalidOperationException>(() => Service().GetSolutionAsync("s1"));
            _user.LoggedIn = true;
            _settings.Settings = null;
            await Assert.ThrowsAsync<InvalidOperationException>(() => Service().CreateSolutionProjectAsync("s1", new NewProjectRequest { Name = "Main" }));
            await Assert.ThrowsAsync<InvalidOperationException>(() => Service().CreateSolutionAsync(new NewSolutionDtoRequest { Name = "Billing" }));
            Assert.Empty(_api.Requests);
        }

        [Fact]
        public async Task Projects_are_added_to_and_deleted_from_a_solution_and_a_solution_is_created_without_a_signed_in_user()
        {
            _api.Answers[typeof(NewProjectResponse)] = new NewProjectResponse { Key = "p9" };
            _api.Answers[typeof(NewSolutionDtoResponse)] = new NewSolutionDtoResponse { Key = "s9" };

            var project = await Service().CreateSolutionProjectAsync("s1", new NewProjectRequest { Name = "Main" });
            await Service().DeleteSolutionProjectAsync("s1", "p9");
            _user.LoggedIn = false;
            var created = await Service().CreateSolutionAsync(new NewSolutionDtoRequest { Name = "Billing" });

            Assert.Equal(("p9", "Main"), (project.Id, project.Name));
            Assert.Equal("s9", created.Key);
            Assert.Equal(new[]
            {
                "POST https://cloud.example/org/solutions_/api/v1/solutions/s1/projects {\"Name\":\"Main\"}",
                "DELETE https://cloud.example/org/solutions_/api/v1/solutions/s1/projects/p9 ",
                "POST https://cloud.example/org/solutions_/api/v1/solutions {\"Name\":\"Billing\"}"
            }, _api.Requests.Select(r => $"{r.Method} {r.Uri} {r.Body}"));
        }

        [Fact]
        public async Task Deleting_a_project_without_its_ids_fails_before_any_request()
        {
            await Assert.ThrowsAsync<InvalidOperationException>(() => Service().DeleteSolutionProjectAsync(null, "p1"));
            await Assert.ThrowsAsync<InvalidOperationException>(() => Service().DeleteSolutionProjectAsync("s1", null));
            Assert.Empty(_api.Requests);
        }

        [Fact]
        public void The_explorer_shows_a_node_for_each_known_resource_kind_builds_again_on_a_change_and_searches_by_name()
        {
            var solutions = new SolutionService { CurrentSolution = Solution(("Rate", "asset"), ("Orders", "Queue"), ("Customer", "Entity"), ("Mail", "Connection"), ("Job", "Process")) };
            var explorer = new SolutionExplorerViewModel(solutions, null);

            var nodes = explorer.Nodes.Cast<ITreeNodeViewModel<IProjectItem>>().ToList();
            Assert.Equal(new[] { "Rate", "Orders", "Customer", "Mail" }, nodes.Select(n => n.DisplayName));
            Assert.Equal(new[] { "SolutionAssetViewModel", "SolutionQueueViewModel", "SolutionEntityViewModel", "SolutionConnectionViewModel" }, nodes.Select(n => n.GetType().Name));

            explorer.Search("OR");
            Assert.Equal(new[] { "Orders" }, nodes.Where(n => n.IsVisible).Select(n => n.DisplayName));

            var changes = 0;
            explorer.PropertyChanged += (_, e) => changes += e.PropertyName == nameof(explorer.Nodes) ? 1 : 0;
            solutions.Change(Solution(("Order lines", "Queue"), ("Rate", "Asset")));
            Assert.Equal(1, changes);
            Assert.Equal(new[] { ("Order lines", true), ("Rate", false) },
                explorer.Nodes.Cast<ITreeNodeViewModel<IProjectItem>>().Select(n => (n.DisplayName, n.IsVisible)));

            explorer.Search("");
            Assert.All(explorer.Nodes.Cast<ITreeNodeViewModel<IProjectItem>>(), n => Assert.True(n.IsVisible));
        }

        [Fact]
        public void A_new_project_name_is_checked_trimmed_and_the_dialog_can_be_confirmed_only_while_it_is_valid()
        {
            var dialog = new NewProjectDialogViewModel();

            dialog.Name = "   ";
            Assert.False(dialog.OkEnabled);
            Assert.Equal(new[] { string.Format(UiPath.Studio.App.Desktop.LocalizationResources.strings.Validation_FieldRequired, UiPath.Studio.Solutions.LocalizationResources.strings.NewProjectDialog_Name) }, dialog.GetErrors("Name").Cast<string>());
            dialog.Name = " Demo ";
            Assert.True(dialog.OkEnabled);
            dialog.Name = "De/mo";
            Assert.False(dialog.OkEnabled);
        }

        private static Solution Solution(params (string Name, string Kind)[] resources) => new Solution
        {
            Id = "s1",
            Name = "Billing",
            Resources = resources.Select((r, i) => new SolutionResource { Id = "r" + i, Name = r.Name, Kind = r.Kind }).ToList()
        };

        private sealed class SolutionService : ISolutionService
        {
            public Solution CurrentSolution { get; set; }
            public event EventHandler SolutionChanged;

            public void Change(Solution solution)
            {
                CurrentSolution = solution;
                SolutionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>The cloud API client: records each request and answers with the object given for the answer's type.</summary>
        private sealed class ApiClient : ICloudApiClient
        {
            public System.Threading.Tasks.Task DeleteAsync(System.Uri uri) => System.Threading.Tasks.Task.CompletedTask;
            public void SetStatusCodeHandler(System.Func<System.Net.Http.HttpResponseMessage, System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage>> handler) { }
            public void AddDefaultRequestHeader(string name, string value) { }
            public List<(Uri Uri, HttpMethod Method, string Body, IDictionary<string, string> Headers)> Requests { get; } = new List<(Uri, HttpMethod, string, IDictionary<string, string>)>();
            public Dictionary<Type, object> Answers { get; } = new Dictionary<Type, object>();

            public Task<HttpResponseMessage> GetAsync(string url) => throw new NotSupportedException();

            public async Task<T> RequestAsync<T>(Uri uri, HttpMethod method, HttpContent content, TimeSpan timeout, IDictionary<string, string> headers, CancellationToken cancellationToken = default)
            {
                Requests.Add((uri, method, content == null ? "" : await content.ReadAsStringAsync(), headers));
                return Answers.TryGetValue(typeof(T), out var answer) ? (T)answer : default;
            }
        }

        private sealed class WebClient : IStudioWebClientService
        {
            public WebSolutionDto Solution { get; set; }
            public string SolutionId { get; private set; }
            public string[] ProjectIds { get; private set; }

            public Task<ProjectLockDto> GetProjectLockAsync(WebProject webProject, bool forced) => throw new NotSupportedException();
            public Task ReleaseProjectLockAsync(WebProject webProject) => throw new NotSupportedException();

            public Task<WebSolutionDto> GetSolutionAsync(string solutionId, IEnumerable<string> projectIds)
            {
                (SolutionId, ProjectIds) = (solutionId, projectIds.ToArray());
                return Task.FromResult(Solution);
            }
        }
    }
}
