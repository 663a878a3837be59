/*
 * Reads the jobs data archiving phase feature value and derives two checks: a guard that throws a
 * bad-request error when the value is below 1, and a phase-two test that is true only above 1.
 */
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.Resources.Enums;

namespace UiPath.Orchestrator.Retention.Releases
{
    internal static class ReleaseFeatureExtensions
    {
        public static async Task EnsureReleaseRetentionFeatureActiveAsync(this IUiFeatureChecker featureChecker)
        {
            // A value of 1 passes this guard, yet the phase-two check still returns false.
            if (await featureChecker.GetApplicationFeatureValueAsync("Features.JobsDataArchivingPhase") < 1)
            {
                throw new BadRequestException(ErrorCode.InvalidRequest, nameof(PackageRetentionSettingsOperation.ErrorKey.InvalidRequest));
            }
        }

        public static async Task<bool> IsReleaseRetentionFeaturePhaseTwoActive(this IUiFeatureChecker featureChecker)
        {
            return await featureChecker.GetApplicationFeatureValueAsync("Features.JobsDataArchivingPhase") > 1;
        }
    }
}
