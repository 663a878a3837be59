using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.TestManagement.JsonConverters;
using Xunit;

namespace Enterprise.Tests.P231;

public class TrimInputValueConverterTests
{
    private sealed class Body
    {
        public object Tags { get; set; }
        public string Name { get; set; }
    }

    [Fact]
    public void An_array_in_an_object_member_is_read_whole_and_the_next_member_still_trimmed()
    {
        var body = JsonConvert.DeserializeObject<Body>("{\"tags\":[\"a\",1],\"name\":\"  x  \"}", new TrimInputValueConverter());

        Assert.Equal(2, ((JArray)body.Tags).Count);
        Assert.Equal("x", body.Name);
    }
}
