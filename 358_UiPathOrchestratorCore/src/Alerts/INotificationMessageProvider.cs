using System;
using Newtonsoft.Json.Linq;

namespace UiPath.Orchestrator.Core.Alerts
{
    /// <summary>
    /// Turns the data of an alert of a given type into its message in a culture; a provider answers
    /// null for types it doesn't format. A fallback provider formats what no other one does.
    /// </summary>
    public interface INotificationMessageProvider
    {
        bool IsFallback { get; }

        string GetLocalizedMessage(JObject notificationData, Type notificationType, string culture);
    }
}
