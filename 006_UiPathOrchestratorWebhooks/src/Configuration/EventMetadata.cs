/*
 * Describes one registered event payload type; only this assembly can set its values, and events
 * are subscribable unless marked otherwise.
 */
using System;

namespace UiPath.Orchestrator.Webhooks.Configuration
{
    public class EventMetadata
    {
        public string Name { get; internal set; }

        public string Group { get; internal set; }

        public Type PayloadType { get; internal set; }

        public string RequiredFeatureFlag { get; internal set; }

        public bool Subscribable { get; internal set; } = true;
    }
}
