namespace UiPath.TestManagementHub.Common.DTOs
{
    /// <summary>
    /// Describes how to call a hosted AI model; Timeout defaults to 30 unless configured.
    /// </summary>
    public class AIModelDto
    {
        /// <summary>
        /// Name of the model.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// API url fragment.
        /// </summary>
        public IList<string> UrlFragments { get; set; }
        /// <summary>
        /// API query params.
        /// </summary>
        public IList<string> QueryParams { get; set; }

        /// <summary>
        /// HTTP timeout.
        /// </summary>
        public int Timeout { get; set; } = 30;

        /// <summary>
        /// The response option of your response.
        /// </summary>
        public string ResponseOption { get; set; }

        /// <summary>
        /// Whether the model supports stream endpoint.
        /// </summary>
        public bool StreamEnabled { get; set; }

        /// <summary>
        /// The temperature to use when sampling the next token.
        /// </summary>
        public float Temperature { get; set; }
    }
}
