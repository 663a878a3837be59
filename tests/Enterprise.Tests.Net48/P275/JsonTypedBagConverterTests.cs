extern alias P084;

using Newtonsoft.Json;
using P084::UiPath.Semantic.Activities.Collection;
using Xunit;

namespace Enterprise.Tests.P275
{
    public class JsonTypedBagConverterTests
    {
        [Fact]
        public void An_entry_of_an_unknown_type_with_a_nested_value_is_skipped_whole()
        {
            const string json = "[{\"Key\":\"a\",\"Type\":\"Nope\",\"Value\":[{\"Key\":\"ghost\",\"Type\":\"System.Int32\",\"Value\":5}]},{\"Key\":\"b\",\"Type\":\"System.String\",\"Value\":\"ok\"}]";

            var bag = JsonConvert.DeserializeObject<TypedBagContainer>(json, new JsonTypedBagConverter(JsonTypedBagConverterTypeHandling.All));

            Assert.False(bag.Has("ghost"));
            Assert.Equal("ok", bag.Get<string>("b"));
        }
    }
}
