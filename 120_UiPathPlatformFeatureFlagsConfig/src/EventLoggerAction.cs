/*
 * Lists five kinds of feature-evaluation event: start, end, success, failure and informational.
 */
namespace UiPath.Platform.FeatureFlags.ConfigMap;

using UiPath.Platform.FeatureFlags.ConfigMap.Models;

internal enum EventLoggerAction
{
    StartFeatureEvaluation,
    EndFeatureEvaluation,
    SuccessFeatureEvaluation,
    FailureFeatureEvaluation,
    InfoFeatureEvaluation,
}
