namespace UiPath.Studio.Plugin.Workflow.Contracts.Analytics.Models
{
    /// <summary>
    /// One step (requesting, displayed, accept, feedback...) of an AI request, for the analytics: the feature, the
    /// user's prompt, the service's response, the correlation id of the request and how long the step took (ms).
    /// </summary>
    public class AiRequestData
    {
        public AiRequestData(AiRequestType requestType, string step, string prompt, string response = null, float duration = 0)
        {
            RequestType = requestType;
            Step = step;
            Prompt = prompt;
            Response = response;
            Duration = duration;
        }

        public AiRequestType RequestType { get; }

        public string Step { get; }

        public string Prompt { get; }

        public string Response { get; set; }

        public string CorrelationId { get; set; }

        public float Duration { get; set; }
    }
}
