/*
 * Blocks a request with a not-found error unless queue data archiving is enabled for the
 * application.
 */
using UiPath.Orchestrator.Core;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.Resources.Enums;
using UiPath.Orchestrator.Resources.Server;

namespace UiPath.Orchestrator.Retention.Queues.Features;

internal static class QueueFeatureExtensions
{
    public static async Task EnsureRetentionFeatureActiveAsync(this IUiFeatureChecker featureChecker)
    {
        // Either flag is enough; because && short-circuits, the second flag is checked only when
        // the first one is off.
        if (!await featureChecker.IsApplicationFeatureEnabledAsync("Features.QueuesDataArchiving.Enabled") &&
            !await featureChecker.IsApplicationFeatureEnabledAsync("Features.QueuesDataArchivingPhase2.Enabled"))
        {
            // The caller gets the feature-not-found code with the generic invalid-request message.
            throw new NotFoundException(ErrorCode.FeatureNotFound, (LocalizableMessage)Resource.InvalidRequest);
        }
    }
}
