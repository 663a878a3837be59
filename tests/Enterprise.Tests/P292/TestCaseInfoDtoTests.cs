using System;
using Newtonsoft.Json;
using UiPath.Orchestrator.TestAutomation.Dto;
using Xunit;

namespace Enterprise.Tests.P292
{
    public class TestCaseInfoDtoTests
    {
        [Fact]
        public void Test_case_info_needs_its_id_and_leaves_out_missing_variations()
        {
            Assert.Throws<JsonSerializationException>(() => JsonConvert.DeserializeObject<TestCaseInfoDto>("{\"PackageIdentifier\":\"Tests\"}"));

            var id = Guid.NewGuid();
            var json = JsonConvert.SerializeObject(new TestCaseInfoDto { UniqueId = id, PackageIdentifier = "Tests" });

            Assert.DoesNotContain("InputArgumentsVariations", json);
            Assert.Equal(id, JsonConvert.DeserializeObject<TestCaseInfoDto>(json).UniqueId);
        }
    }
}
