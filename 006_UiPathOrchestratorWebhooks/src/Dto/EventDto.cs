/*
 * Abstract base for event payloads that serve both as webhook events and as ledger entries. The
 * ledger methods reuse the common fields: EventId is the entity id, Type is the entity name, and
 * the ledger payload is the whole object serialized by Json.NET.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

using System;
using System.ComponentModel.DataAnnotations;

using UiPath.Orchestrator.Core.Model;
using UiPath.Platform.Ledger.Interfaces;

namespace UiPath.Orchestrator.Webhooks.Dto
{
	/// <summary>
	/// DefaultNamingStrategy keeps property names exactly as declared instead of applying a naming
	/// policy such as camel case.
	/// </summary>
	[JsonObject(NamingStrategyType = typeof(DefaultNamingStrategy))]
	public abstract class EventDto : IWebhookEvent, ILedgerEvent, ILedgerEntity
	{
		/// <summary>
		/// The extreme Order values put Type, EventId and Timestamp first and the tenant, unit and
		/// user ids last, so derived-class properties without an Order fall between them.
		/// </summary>
		[Required]
		[JsonProperty(Order = Int32.MinValue)]
		public virtual string Type { get; set; }

		[Required]
		[StringLength(50)]
		[JsonProperty(Order = Int32.MinValue + 100)]
		public virtual string EventId { get; set; }

		[Required]
		[JsonProperty(Order = Int32.MinValue + 200)]
		public virtual DateTime Timestamp { get; set; }

		[JsonProperty(Order = Int32.MaxValue - 300)]
		public virtual int? TenantId { get; set; }

		[JsonProperty(Order = Int32.MaxValue - 200)]
		public virtual long? OrganizationUnitId { get; set; }

		[JsonProperty(Order = Int32.MaxValue - 100)]
		public virtual long? UserId { get; set; }

		[JsonIgnore]
		[SwaggerIgnore]
		public virtual long? EventSourceId { get; }

		public override string ToString()
		{
			return $"{Type} ({EventId})";
		}

		/// <summary>
		/// Mutates this instance rather than copying it, and returns it so callers can chain.
		/// </summary>
		public virtual EventDto CreateEventDto(string eventType)
		{
			Type = eventType;
			return this;
		}

		#region Ledger Interface methods

		public virtual string GetEntityId()
		{
			return EventId;
		}

		public virtual string GetEntityName()
		{
			return Type;
		}

		public virtual string SerializeEntityToLedger()
		{
			// Serializes the runtime type, so derived-class properties are included.
			return JsonConvert.SerializeObject(this);
		}

		#endregion Ledger Interface methods
	}
}
