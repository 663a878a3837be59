extern alias P084;

using P084::UiPath.Semantic.Activities.Contracts.Wingman;
using Xunit;

namespace Enterprise.Tests.P275
{
    public class PromptToActivitiesParserTests
    {
        [Fact]
        public void A_typed_value_with_a_comma_is_kept_whole()
        {
            var step = Assert.Single(PromptToActivitiesParser.ParseResponse("[{\"description\":\"name\",\"method\":\"type_into(12,'Doe, John')\"}]"));

            Assert.Equal(("type_into", 12, "Doe, John"), (step.Method, step.ElementId, step.Value));
        }
    }
}
