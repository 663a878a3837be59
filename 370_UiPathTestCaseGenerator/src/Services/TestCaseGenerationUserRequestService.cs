/*
 * Holds the user's test-generation requests, loaded once from the config service at construction,
 * and copies matching ones onto variables. AddUserAdvancedRequest tests each request model's
 * argument-name pattern against a variable's name. On a match, it adds each of that model's
 * requests to the variable under the mapped request type.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UiPath.TestCaseGenerator.Interfaces;
using UiPath.TestCaseGenerator.Models;

namespace UiPath.TestCaseGenerator.Services
{
    public class TestCaseGenerationUserRequestService : ITestCaseGenerationUserRequestService
    {
        private readonly List<TestCaseGenerationUserRequestModel> _userRequests;
        private readonly ITestCaseGenerationConfigService _configService;

        public TestCaseGenerationUserRequestService(ITestCaseGenerationConfigService configService)
        {
            _configService = configService;
            _userRequests = _configService.GetRequests();
        }

        public List<TestCaseGenerationUserRequestModel> UserRequests => _userRequests;

        public void AddUserAdvancedRequest(SmtVariable smtVariable)
        {
            if (UserRequests == null)
            {
                return;
            }
            foreach (var userRequestModel in UserRequests)
            {
                // A Regex is built for each model on every call, and the pattern is unanchored
                // unless it anchors itself, so "Id" matches "UserId".
                var nameRegex = new Regex(userRequestModel.ArgumentNameRegex);
                var nameMatch = nameRegex.Match(smtVariable.Name);
                if (nameMatch.Success)
                {
                    foreach (var userRequest in userRequestModel.Requests)
                    {
                        var smtAdvancedRequestType = GetSmtAdvancedRequestType(userRequest.RequestType);
                        var requestData = userRequest.RequestData;
                        // The first request of each type wins: a type already on the variable,
                        // from this or an earlier model, is not overwritten.
                        if (!smtVariable.AdvancedRequest.Requests.TryGetValue(smtAdvancedRequestType, out object request))
                        {
                            smtVariable.AdvancedRequest.Requests.Add(smtAdvancedRequestType, requestData);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Any request type other than Regex maps to None.
        /// </summary>
        private SmtAdvancedRequestType GetSmtAdvancedRequestType(TestCaseGenerationRequestType userRequestType)
        {
            SmtAdvancedRequestType result;
            switch (userRequestType)
            {
                case TestCaseGenerationRequestType.Regex:
                    result = SmtAdvancedRequestType.Regex;
                    break;
                default:
                    result = SmtAdvancedRequestType.None;
                    break;
            }
            return result;
        }
    }
}
