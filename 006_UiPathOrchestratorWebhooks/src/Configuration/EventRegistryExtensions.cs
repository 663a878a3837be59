/*
 * Helpers that query an event registry and fill it from an assembly. Scanning registers every
 * public concrete WebhookEventDto subclass that carries WebhookEventAttribute and passes the
 * optional filter, copying the attribute's values into the registry's metadata.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UiPath.Orchestrator.Webhooks.Dto;

namespace UiPath.Orchestrator.Webhooks.Configuration
{
    public static class EventRegistryExtensions
    {
        public static bool IsValidEventName(this IEventRegistry registry, string eventName)
        {
            // Linear scan with ordinal, case-sensitive comparison; null matches an entry whose
            // name is null.
            return registry.Types.Values.Any(x => x.Name == eventName);
        }

        public static bool IsDefined(this IEventRegistry registry, IWebhookEvent webhookEvent, out string eventName)
        {
            eventName = null;
            // Only the event's exact runtime type is looked up, so a subclass of a registered type
            // is not found.
            if (registry.Types.TryGetValue(webhookEvent.GetType(), out var metadata))
            {
                eventName = metadata.Name;
                return true;
            }

            return false;
        }

        public static void ScanAssemblyForEvents(this IEventRegistry registry, Assembly assembly, Predicate<Type> filter)
        {
            foreach (Type type in assembly.GetExportedTypes().Where(x => !x.IsAbstract && x.IsClass && typeof(WebhookEventDto).IsAssignableFrom(x)))
            {
                if (filter == null || filter(type))
                {
                    WebhookEventAttribute attr = type.GetCustomAttribute<WebhookEventAttribute>();
                    // Types without the attribute are skipped even when the filter accepts them.
                    if (attr != null)
                    {
                        EventMetadata meta = registry.GetOrAdd(type);
                        // These values overwrite whatever the metadata held before, including a
                        // name or group set by Named.
                        meta.Name = attr.Name;
                        meta.Group = attr.Group;
                        meta.RequiredFeatureFlag = attr.RequiredFeatureFlag;
                    }
                }
            }
        }

        public static IEnumerable<EventMetadata> GetSubscribableEvents(this IEventRegistry registry)
        {
            return registry.Types.Values.Where(x => x.Subscribable);
        }
    }
}
