/*
 * Asserts that two objects serialize to the same indented JSON, with null members left out and
 * reference loops skipped instead of failing serialization.
 */
using Newtonsoft.Json;
using Shouldly;

namespace UiPath.Studio.Tests.Common
{
    public static class JsonAssertExtensions
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            NullValueHandling = NullValueHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        public static void ShouldHaveSameJson(this object left, object right)
        {
            var leftJson = JsonConvert.SerializeObject(left, Settings);
            var rightJson = JsonConvert.SerializeObject(right, Settings);
            // The comparison is on the full JSON text, so member order matters.
            leftJson.ShouldBe(rightJson);
        }
    }
}
