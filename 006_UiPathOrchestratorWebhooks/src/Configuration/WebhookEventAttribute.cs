/*
 * Marks a class as a webhook event with a name, an optional feature flag, and a group derived from
 * the name.
 */
using System;

namespace UiPath.Orchestrator.Webhooks.Configuration
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class WebhookEventAttribute : Attribute
    {
        public WebhookEventAttribute(string name)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            int firstDot = name.IndexOf('.');
            // Group is the text before the first dot. Example: "queue.created" gives "queue",
            // "jobs" gives "jobs", and ".x" has its dot at index 0, so the group is the whole
            // name.
            Group = firstDot > 0 ? Name.Substring(0, firstDot) : Name;
        }

        public WebhookEventAttribute(string name, string requiredFeatureFlag)
            : this(name)
        {
            RequiredFeatureFlag = requiredFeatureFlag;
        }

        public string Name { get; }

        public string Group { get; }

        public string RequiredFeatureFlag { get; }
    }
}
