using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.ComponentModel.DataAnnotations;

namespace UiPath.WebhookService.Model
{
	/// <summary>
	/// Reads pick the concrete subclass from the Type property; writes fall back to default
	/// serialization because the converter cannot write.
	/// </summary>
	[JsonConverter(typeof(EventDtoConverter))]
	[JsonObject(NamingStrategyType = typeof(DefaultNamingStrategy))]
	public class EventDto : IWebhookEvent
	{
		/// <summary>
		/// Order int.MinValue writes Type first, ahead of EventId and Timestamp, so readers see the
		/// event name before the body.
		/// </summary>
		[Required]
		[JsonProperty(Order = int.MinValue)]
		public virtual string Type { get; set; }

		/// <summary>
		/// Validation only: StringLength(50) is checked by data-annotation validators, not during
		/// JSON reading.
		/// </summary>
		[Required]
		[StringLength(50)]
		[JsonProperty(Order = int.MinValue + 100)]
		public string EventId { get; set; }

		[Required]
		[JsonProperty(Order = int.MinValue + 200)]
		public DateTime Timestamp { get; set; }

		/// <summary>
		/// Orders near int.MaxValue put the tenant, unit and user ids after all subclass
		/// properties, which keep the default order.
		/// </summary>
		[JsonProperty(Order = int.MaxValue - 300)]
		public int? TenantId { get; set; }

		[JsonProperty(Order = int.MaxValue - 200)]
		public long? OrganizationUnitId { get; set; }

		[JsonProperty(Order = int.MaxValue - 100)]
		public long? UserId { get; set; }

		// value copied to the Webhook model object eventSourceId property for query/filter purposes
		// (specific events needing search/filter by this value MUST override this property and return a non-null value
		// in case this property is left to its default null value, then the webhook eventSourceId will not be set)
		[JsonIgnore]
		public virtual long? EventSourceId { get; set; }

		// Client-side event generation method
		public EventDto CreateEventDto(string eventType)
		{
			// Subclasses that override Type with only a getter ignore this assignment, so their
			// type stays fixed.
			Type = eventType;
			return this;
		}
	}
}
