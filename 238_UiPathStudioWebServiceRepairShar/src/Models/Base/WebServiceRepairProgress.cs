/*
 * Progress report passed to callers, carrying only a web service name.
 */
namespace UiPath.Studio.WebServiceRepair.Shared.Models.Base
{
    public sealed class WebServiceRepairProgress
    {
        public string WebServiceName { get; set; }
    }
}
