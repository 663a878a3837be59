using System.Collections.Generic;

namespace UiPath.TestCaseGenerator.Models
{
    /// <summary>
    /// A configured rule: the requests apply to every argument whose name matches ArgumentNameRegex.
    /// </summary>
    public class TestCaseGenerationUserRequestModel
    {
        public string ArgumentNameRegex { get; set; }

        public List<TestCaseGenerationUserRequest> Requests { get; set; } = new List<TestCaseGenerationUserRequest>();
    }

    public class TestCaseGenerationUserRequest
    {
        public TestCaseGenerationRequestType RequestType { get; set; }

        /// <summary>
        /// The request's data, such as the pattern of a Regex request.
        /// </summary>
        public string RequestData { get; set; }
    }

    public enum TestCaseGenerationRequestType
    {
        None,
        Regex
    }
}
