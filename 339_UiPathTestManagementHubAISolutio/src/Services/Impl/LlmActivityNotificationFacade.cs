/*
 * Turns an LLM test case generation result into a SendNotification command and sends it on the
 * simple service bus. A message is sent only when its status is Success, Failed or
 * TokenLimitReached and the base class criteria check also passes; otherwise the call returns
 * without doing anything. Each status maps to its own topic. The command carries the requirement
 * key and name as message parameters, the current operation context and a redirect URL that points
 * back to the requirement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.AISolutions.Abstractions.Commands;
using UiPath.TestManagementHub.AISolutions.Abstractions.Enums;
using UiPath.TestManagementHub.Notification.Abstractions.Commands;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.AISolutions.Services.Impl
{
    public class LlmActivityNotificationFacade : BaseNotificationFacade<LlmTestCasesGenerationNotification>, ILlmActivityNotificationFacade
    {
        /// <summary>
        /// Appended verbatim as the last query parameter of the redirect URL.
        /// </summary>
        private const string WizardActiveParam = "tcn=true";
        /// <summary>
        /// Keep this list in step with GetTopicName, which throws for any status not handled there;
        /// this filter is what stops other statuses from reaching it.
        /// </summary>
        private readonly ActivityStatus[] _validLlmActivityStatusForNotification =
        [
            ActivityStatus.Success,
            ActivityStatus.Failed,
            ActivityStatus.TokenLimitReached,
        ];
        private readonly ISimpleServiceBus _serviceBus;
        private readonly IOperationContextAccessor _operationContextAccessor;

        public LlmActivityNotificationFacade(ISimpleServiceBus serviceBus,
                                             IServiceScopeFactory serviceScopeFactory,
                                             IOperationContextAccessor operationContextAccessor) : base(serviceScopeFactory)
        {
            _serviceBus = serviceBus;
            _operationContextAccessor = operationContextAccessor;
        }

        public override async Task CreateAndPublishNotificationAsync(LlmTestCasesGenerationNotification message)
        {
            // An ineligible message is dropped silently, with no exception and no log.
            if (!ShouldSendLlmActivityNotification(message))
            {
                return;
            }

            var cmd = new SendNotification
            {
                TopicName = GetTopicName(message.Status),
                MessageParam = new Dictionary<string, string>
                {
                    { "requirementObjKey", message.RequirementObjectKey },
                    { "requirementName", message.RequirementName }
                }
            };
            cmd.WithOperationContext(_operationContextAccessor.OperationContext);

            // For prefix "P", key "K1" and activity id 7, the path passed to FetchRedirectUrl is
            // "/P/requirement/K1?llmaid=7&tcn=true".
            cmd.RedirectionUrl = FetchRedirectUrl($"/{message.ProjectPrefix}/requirement/{message.RequirementObjectKey}?llmaid={message.LlmActivityId}&{WizardActiveParam}");

            await _serviceBus.Send(cmd);
        }

        private bool ShouldSendLlmActivityNotification(LlmTestCasesGenerationNotification message)
            => VerifyExecutationStatus(message.Status)
            && VerifyNotificationCriteria();

        private bool VerifyExecutationStatus(ActivityStatus status) => _validLlmActivityStatusForNotification.Contains(status);

        private static string GetTopicName(ActivityStatus status) => status switch
        {
            ActivityStatus.Success => "AI.GenerateTestCases.Success",
            ActivityStatus.Failed => "AI.GenerateTestCases.Failure",
            ActivityStatus.TokenLimitReached => "AI.GenerateTestCases.Failure.TokenLimitReached",
            _ => throw new NotImplementedException(),
        };
    }
}
