using System;
using System.Collections.Generic;
using AutoMapper;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.Extensions;
using Xunit;

namespace Enterprise.Tests.P324
{
    public class CommonExtensionsTests
    {
        private class Item
        {
            public string Name { get; set; }
            public string Secret { get; set; }
            public DateTime When { get; set; }
        }

        [Fact]
        public void IsNullOrEmpty_IsTrueOnlyForNullAndEmptyGuid()
        {
            Assert.True(((Guid?)null).IsNullOrEmpty());
            Assert.True(((Guid?)Guid.Empty).IsNullOrEmpty());
            Assert.False(((Guid?)Guid.NewGuid()).IsNullOrEmpty());
        }

        [Fact]
        public void SelectiveSerializeToJson_WritesOnlyListedPropertiesWithUtcDates()
        {
            var item = new Item { Name = "a", Secret = "s", When = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc) };

            var single = JObject.Parse(item.SelectiveSerializeToJson(new List<string> { "Name", "When" }));
            var many = JArray.Parse(new[] { item, item }.SelectiveSerializeToJson(new List<string> { "Name" }));

            Assert.Equal("a", (string)single["Name"]);
            Assert.Null(single["Secret"]);
            Assert.Equal("2024-01-02T03:04:05Z", single["When"].ToString(Newtonsoft.Json.Formatting.None).Trim('"'));
            Assert.Equal(2, many.Count);
            Assert.Single(((JObject)many[0]).Properties());
        }

        [Fact]
        public void Ignore_LeavesTheDestinationMemberUnmapped()
        {
            var mapper = new MapperConfiguration(mc => mc.CreateMap<Item, Item>().Ignore(i => i.Secret)).CreateMapper();

            var copy = mapper.Map<Item>(new Item { Name = "a", Secret = "s" });

            Assert.Equal("a", copy.Name);
            Assert.Null(copy.Secret);
        }
    }
}
