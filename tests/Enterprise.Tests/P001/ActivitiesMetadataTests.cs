using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UiPath.ActivitiesMetadata;
using Xunit;
using TagTypes = UiPath.ActivitiesMetadata.ActivityInformation.TagTypes;

namespace Enterprise.Tests.P001
{
    public class ActivitiesMetadataTests
    {
        [Fact]
        public void Trigger_tags_are_matched_by_prefix_and_their_type_is_the_text_after_the_dot()
        {
            Assert.False(TagTypes.HasTriggerTag(null));
            Assert.False(TagTypes.HasTriggerTag(new[] { "Command" }));
            Assert.True(TagTypes.HasIntegratedTriggerTag(new[] { "Command", "Trigger.Integrated" }));
            Assert.False(TagTypes.HasIntegratedTriggerTag(new[] { "Trigger" }));
            Assert.False(TagTypes.HasIntegratedTriggerTag(new[] { "Command" }));
            Assert.Equal("Trigger", TagTypes.GetTriggerType(new[] { "Trigger" }));
            Assert.Throws<InvalidOperationException>(() => TagTypes.GetTriggerType(new[] { "Command" }));
        }

        [Fact]
        public void The_metadata_file_is_read_with_its_defaults_and_the_type_name_left_out()
        {
            const string json = "{\"AssemblyRelativePath\":\"lib/A.dll\",\"WasmConfiguration\":{\"EntryPointDll\":\"A.Wasm.dll\"}," +
                "\"Activities\":[{\"AssemblyQualifiedName\":\"A.Click, A\",\"FullName\":\"A.Click\",\"Tags\":[\"Trigger.Integrated\"]," +
                "\"Properties\":[{\"Name\":\"Target\",\"Widget\":{\"Type\":\"Selector\",\"Metadata\":{\"mode\":\"strict\"}}}]}]}";

            var assembly = JsonSerializer.Deserialize<ActivitiesAssemblyInformation>(json);

            var activity = assembly.Activities.Single();
            Assert.Equal(("#526069", "A.Wasm.dll"), (assembly.DefaultActivityColor, assembly.WasmConfiguration.EntryPointDll));
            Assert.Null(activity.AssemblyQualifiedName);
            Assert.True(activity.Browsable);
            Assert.Empty(activity.GetDisplayNameAliasKeysOrEmpty());
            Assert.True(TagTypes.HasIntegratedTriggerTag(activity.Tags));
            Assert.Equal("strict", activity.Properties.Single().Widget.Metadata["mode"]);
        }

        [Fact]
        public void Backend_metadata_is_written_without_its_status_and_with_conversions_only_where_set()
        {
            var dto = new BackendActivityMetadataDto
            {
                FullName = "A.Click",
                Status = MetadataStatus.Dirty,
                PropertiesBackendMetadata = new List<BackendPropertyMetadataDto>
                {
                    new BackendPropertyMetadataDto { PropertyName = "Text", RenderType = RenderType.Expression,
                        Conversion = new BackendPropertyConversionMetadata { ConvertedExpression = "x.ToString()", OriginalExpression = "x" } },
                    new BackendPropertyMetadataDto { PropertyName = "Target", RenderType = RenderType.Widget },
                },
            };

            var json = JsonSerializer.Serialize(dto);

            Assert.DoesNotContain("Status", json);
            Assert.Contains("\"Conversion\":{\"converted\":\"x.ToString()\",\"original\":\"x\"}", json);
            Assert.Single(json.Split("Conversion").Skip(1));
            var read = JsonSerializer.Deserialize<BackendActivityMetadataDto>("{\"FullName\":\"A.Click\"}");
            Assert.Equal((true, MetadataStatus.NoChanges), (read.IsEnabled, read.Status));
        }
    }
}
