using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using Newtonsoft.Json;
using UiPath.Studio.Plugin.Workflow;
using UiPath.Studio.Plugin.Workflow.Project.Services;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Workflow.ProjectActivities.Processor.Models;
using UiPath.Studio.Workflow.ProjectActivities.Processor.Services;
using UiPath.Studio.Workflow.ProjectActivities.TypeCache.Models;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;
using Xunit;

namespace Enterprise.Tests.P420
{
    /// <summary>The activities catalogue's search results and the activities' translations.</summary>
    public class ProjectActivitiesTests
    {
        private const string PluginStrings = "UiPath.Studio.Plugin.Workflow.LocalizationResources.strings";

        [Fact]
        public void A_search_response_merges_packages_by_id_with_the_activities_entry_first_and_unites_activities_and_triggers()
        {
            var results = JsonConvert.DeserializeObject<ActivitiesSearchResultsDto>(@"{
                ""ActivitiesCollection"": { ""Packages"": [ { ""Id"": 1, ""Name"": ""A.Activities"" } ],
                                          ""Activities"": [ { ""PackageId"": 1, ""DisplayName"": ""Click"", ""UiPathActivityTypeId"": ""t-1"" } ] },
                ""TriggersCollection"": { ""Packages"": [ { ""Id"": 1, ""Name"": ""A.Triggers"" }, { ""Id"": 2, ""Name"": ""B"", ""DapId"": ""d"" } ],
                                        ""Triggers"": [ { ""PackageId"": 2, ""DisplayName"": ""On mail"", ""Type"": ""Mail"" } ] } }");

            var packages = results.GetPackagesDictionary();
            var activities = results.GetAllActivities().ToArray();

            Assert.Equal("A.Activities", packages[1].Name);
            Assert.True(packages[2].IsDynamicActivityPackage);
            Assert.Equal(new[] { "Click", "On mail" }, activities.Select(a => a.DisplayName));
            Assert.True(activities[0].IsDynamicActivity);
            Assert.Equal("Mail", activities[1].TriggerType);
        }

        [Fact]
        public void A_response_without_triggers_or_activities_counts_them_as_none()
        {
            var results = new ActivitiesSearchResultsDto { TriggersCollection = new TriggersSearchResultDto() };

            Assert.Empty(results.GetPackagesDictionary());
            Assert.Empty(results.GetAllActivities());
            Assert.Empty(new PackageActivitiesDto().GetAllActivities());
        }

        [Fact]
        public void An_activities_assembly_translates_through_its_embedded_resources_and_an_unknown_key_stays_itself()
        {
            var resources = ActivitiesResourcesFactory.Create(new AssemblyInfo(typeof(IResourceManager).Assembly));

            Assert.Equal("January", resources.Translations.GetString("Month_January"));
            Assert.Equal("No_Such_Key", resources.Translations.GetString("No_Such_Key"));
        }

        [Fact]
        public void Resources_named_by_the_metadata_are_found_in_a_sibling_assembly_of_the_same_folder()
        {
            // A package's folder holds both assemblies (paths given: the test runner may load each from a copy of its own).
            var folder = Path.Combine(Path.GetTempPath(), "package");
            var activities = new AssemblyInfo(typeof(CombinedResourceManager).Assembly, Path.Combine(folder, "Activities.dll"));
            var sibling = new AssemblyInfo(typeof(IResourceManager).Assembly, Path.Combine(folder, "Activities.ViewModels.dll"));
            var session = ActivitiesResourcesFactory.CreateSession(new[] { activities, sibling });
            var metadata = new ActivityMetadataInfo
            {
                OriginAssembly = activities,
                AssemblyMetadata = new ActivitiesAssemblyInformation { ResourceManagerName = PluginStrings },
            };

            var resources = session.Create(activities, activities, new[] { metadata });

            Assert.Same(activities, resources.ViewModelsAssembly);
            Assert.Equal("January", resources.Translations.GetString("Month_January"));
        }

        [Fact]
        public void Translations_from_no_matching_resource_give_back_the_key()
        {
            var translations = ActivitiesResourcesFactory.GetTranslations(new[] { typeof(IResourceManager).Assembly }, name => false);

            Assert.Equal("Month_January", translations.GetString("Month_January"));
        }

        [Fact]
        public void A_combined_manager_answers_from_the_first_source_that_has_the_key()
        {
            var combined = new CombinedResourceManager();
            combined.AddSource(new FixedResources("Save", "Speichern"));
            combined.AddSource(new FixedResources("Save", "Enregistrer", "Open", "Ouvrir"));

            Assert.Equal("Speichern", combined.GetString("Save", CultureInfo.InvariantCulture));
            Assert.Equal("Ouvrir", combined.GetObject("Open", CultureInfo.InvariantCulture));
            Assert.Null(combined.GetString("Close", CultureInfo.InvariantCulture));
        }

        private sealed class FixedResources : ResourceManager
        {
            private readonly System.Collections.Generic.Dictionary<string, string> _values = new System.Collections.Generic.Dictionary<string, string>();

            public FixedResources(params string[] pairs)
            {
                for (var i = 0; i < pairs.Length; i += 2)
                    _values[pairs[i]] = pairs[i + 1];
            }

            public override string GetString(string name, CultureInfo culture) => _values.TryGetValue(name, out var value) ? value : null;

            public override object GetObject(string name, CultureInfo culture) => GetString(name, culture);
        }
    }
}
