/*
 * Carries a DOM recovery cache and DOMCVData as detection data.
 */
using UiPath.Semantic.Activities.Services;

namespace UiPath.Semantic.Activities.Models;

internal class DOMDetectionData : IDetectionData
{
    public DOMRecoveryCache RecoveryCache { get; init; }

    public DOMCVData DOMCVData { get; init; }
}
