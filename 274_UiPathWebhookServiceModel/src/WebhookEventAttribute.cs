/*
 * Tags an event class with its event name and a group taken from the name.
 */
using System;

namespace UiPath.WebhookService.Model
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class WebhookEventAttribute : Attribute
	{
		public WebhookEventAttribute(string name)
		{
			Name = name ?? throw new ArgumentNullException(nameof(name));

			var index = name.IndexOf('.');
			// Example: "queueItem.added" gives group "queueItem"; "custom" or ".x" keeps the whole
			// name.
			Group = index > 0 ? Name.Substring(0, index) : Name;
		}

		public string Name { get; }

		public string Group { get; }
	}
}
