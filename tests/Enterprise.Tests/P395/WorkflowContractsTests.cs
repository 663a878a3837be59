using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.Studio.Plugin.Workflow.Contracts.DataVariation.Models;
using UiPath.Studio.Plugin.Workflow.Contracts.Testing.DataVariation;
using UiPath.Studio.Plugin.Workflow.Contracts.Testing.Mocking;
using UiPath.Studio.Plugin.Workflow.Testing.DataVariation;
using Xunit;

namespace Enterprise.Tests.P395
{
    public class WorkflowContractsTests
    {
        [Fact]
        public void Only_queue_and_entity_variations_are_read_at_run_time()
        {
            Assert.True(DataVariationType.TestDataQueue.IsDynamic());
            Assert.True(DataVariationType.Entity.IsDynamic());
            Assert.False(DataVariationType.File.IsDynamic());
        }

        [Fact]
        public void Variation_kinds_are_stored_by_name_and_the_mock_hash_is_not_stored()
        {
            var info = JObject.Parse(JsonConvert.SerializeObject(new DataVariationFileInfo("data.json", DataVariationType.Entity)));
            Assert.Equal("Entity", (string)info["DataVariationType"]);
            Assert.Equal(DataVariationType.Entity, JsonConvert.DeserializeObject<DataVariationFileInfo>(info.ToString()).DataVariationType);

            var mock = JObject.Parse(JsonConvert.SerializeObject(new MockInfo("Mocks/MainMock.xaml", "Main.xaml", "abc")));
            Assert.Equal("Main.xaml", (string)mock["SourceWorkflowPath"]);
            Assert.Null(mock["SourceWorkflowHash"]);
        }
    }
}
