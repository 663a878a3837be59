/*
 * Common fields shared by every task payload type; BaseTaskEventDto<T> accepts only subclasses of
 * it, and DefaultNamingStrategy keeps the property names exactly as declared.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;

namespace UiPath.WebhookService.Model
{
	[JsonObject(NamingStrategyType = typeof(DefaultNamingStrategy))]
	public abstract class BaseWebhookTaskDto
	{
		public string Title { get; set; }

		public TaskType Type { get; set; }

		public TaskPriority Priority { get; set; }

		public TaskStatus Status { get; set; }

		public DateTime CreationTime { get; set; }

		public string TaskCatalogName { get; set; }

		public long Id { get; set; }

		public long OrganizationUnitId { get; set; }
	}
}
