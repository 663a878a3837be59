/*
 * Declares a service that collects user requests, adding one from an SmtVariable and exposing the
 * gathered list.
 */
using System.Collections.Generic;
using UiPath.TestCaseGenerator.Models;

namespace UiPath.TestCaseGenerator.Interfaces
{
    public interface ITestCaseGenerationUserRequestService
    {
        void AddUserAdvancedRequest(SmtVariable smtVariable);
        List<TestCaseGenerationUserRequestModel> UserRequests { get; }
    }
}
