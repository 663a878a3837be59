using TelemetryClient.Contracts.Attributes;
using TelemetryClient.Contracts.Model;
using UiPath.Service.Api;

namespace UiPath.Studio.Analytics.Events
{
    /// <summary>
    /// A link in a text of the studio was opened in the browser.
    /// </summary>
    public class HyperLinkClickEvent : TelemetryEvent
    {
        public HyperLinkClickEvent() : base(nameof(HyperLinkClickEvent), TelemetryHelpers.StudioContainerName)
        {
        }

        [TelemetryProperty]
        public string Caption { get; set; }

        [TelemetryProperty]
        public string Uri { get; set; }
    }
}
