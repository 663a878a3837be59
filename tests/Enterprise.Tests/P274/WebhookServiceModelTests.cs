using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.WebhookService.Model;
using Xunit;

namespace Enterprise.Tests.P274
{
    public class WebhookServiceModelTests
    {
        [Fact]
        public void Deserialize_PicksTheEventClassFromTypeAndFillsIt()
        {
            const string json = @"{""Type"":""queueItem.added"",""EventId"":""e1"",""Timestamp"":""2024-01-02T03:04:05Z"",
                ""Queue"":{""Id"":7,""Name"":""Invoices""},""QueueItems"":[{""Id"":1,""QueueDefinitionId"":7,""Status"":1}],""TenantId"":3}";

            var dto = JsonConvert.DeserializeObject<EventDto>(json);

            var added = Assert.IsType<QueueItemAddedEventDto>(dto);
            Assert.Equal("e1", added.EventId);
            Assert.Equal(3, added.TenantId);
            Assert.Equal("Invoices", added.Queue.Name);
            Assert.Equal(7, added.EventSourceId);
            Assert.Equal(WebhookEvents.QueueItemAdded, added.Type);
        }

        [Fact]
        public void Deserialize_CustomEventKeepsItsDataAndNullStaysNull()
        {
            var dto = JsonConvert.DeserializeObject<EventDto>(@"{""Type"":""custom"",""EventData"":{""amount"":12,""who"":""x""}}");

            var custom = Assert.IsType<CustomEventDto>(dto);
            Assert.Equal(12L, custom.EventData.DynamicProperties["amount"]);
            Assert.Null(JsonConvert.DeserializeObject<EventDto>("null"));
        }

        [Fact]
        public void Deserialize_UnknownOrMissingTypeIsRefused()
        {
            Assert.Throws<NotSupportedException>(() => JsonConvert.DeserializeObject<EventDto>(@"{""Type"":""job.exploded""}"));
            Assert.Throws<NotSupportedException>(() => JsonConvert.DeserializeObject<EventDto>(@"{""EventId"":""e""}"));
        }

        [Fact]
        public void Serialize_WritesTypeFirstAndTenantUnitUserLastWithoutSourceId()
        {
            var dto = new QueueItemStartedEventDto
            {
                EventId = "e2",
                TenantId = 1,
                UserId = 2,
                QueueItem = new WebhookQueueItemDto { QueueDefinitionId = 9 },
            };

            var names = JObject.Parse(JsonConvert.SerializeObject(dto)).Properties().Select(p => p.Name).ToList();

            Assert.Equal(new[] { "Type", "EventId", "Timestamp" }, names.Take(3));
            Assert.Equal(new[] { "TenantId", "OrganizationUnitId", "UserId" }, names.Skip(names.Count - 3));
            Assert.DoesNotContain("EventSourceId", names);
            Assert.Equal(9, dto.EventSourceId);
        }

        [Fact]
        public void CreateEventDto_SetsTheTypeOnlyWhereTheClassDoesNotFixIt()
        {
            Assert.Equal("job.created", new EventDto().CreateEventDto("job.created").Type);
            Assert.Equal(WebhookEvents.Ping, new PingEventDto().CreateEventDto("job.created").Type);
        }

        [Fact]
        public void WebhookEvents_NamesAndGroups()
        {
            Assert.True(WebhookEvents.JobFaulted.IsDefined());
            Assert.False("Job.Faulted".IsDefined());
            Assert.Contains(WebhookEvents.TaskSaved, WebhookEvents.GetAllValues());
            Assert.Equal("queueItem", new WebhookEventAttribute(WebhookEvents.QueueItemTxFailed).Group);
            Assert.Equal("custom", new WebhookEventAttribute(WebhookEvents.Custom).Group);
            Assert.Throws<ArgumentNullException>(() => new WebhookEventAttribute(null));
        }
    }
}
