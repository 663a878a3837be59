/*
 * User summary for a queue item's reviewer; without the DefaultNamingStrategy attribute, its JSON
 * names follow the serializer's settings.
 */
using System;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.WebhookService.Model
{
	public sealed class WebhookSimpleUserDto
	{
		public long Id { get; set; }

		public string UserName { get; set; }

		public string Domain { get; set; }

		public string FullName { get; set; }

		public string EmailAddress { get; set; }

		public UserType Type { get; set; }

		public bool IsActive { get; set; }

		/// <summary>
		/// Nullable, unlike CreationTime.
		/// </summary>
		public DateTime? LastLoginTime { get; set; }

		public DateTime CreationTime { get; set; }

		public string AuthenticationSource { get; set; }
	}
}
