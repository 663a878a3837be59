using System.Collections.Generic;
using UiPath.TestCaseGenerator.Models;

namespace UiPath.TestCaseGenerator.Interfaces
{
    public interface ITestCaseGenerationConfigService
    {
        /// <summary>
        /// The configured rules, or null when there are none.
        /// </summary>
        List<TestCaseGenerationUserRequestModel> GetRequests();
    }
}
