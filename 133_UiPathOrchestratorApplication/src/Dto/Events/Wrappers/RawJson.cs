using Newtonsoft.Json.Linq;

namespace UiPath.Orchestrator.Application.Dto.Events.Wrappers
{
    /// <summary>
    /// Stored JSON text (arguments, outputs) written into a payload as JSON, not as a string.
    /// </summary>
    public static class RawJson
    {
        /// <summary>
        /// The text as raw JSON; JSON null when there is none.
        /// </summary>
        public static JValue Create(string json)
        {
            return string.IsNullOrWhiteSpace(json) ? JValue.CreateNull() : new JRaw(json);
        }
    }
}
