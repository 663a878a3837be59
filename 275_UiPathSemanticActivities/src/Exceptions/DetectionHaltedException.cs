using UiPath.Semantic.Activities.Enums;

namespace UiPath.Semantic.Activities.Exceptions
{
    /// <summary>
    /// Raised when a detection of the given kind stopped before its end (cancelled by something other than its
    /// caller).
    /// </summary>
    internal class DetectionHaltedException : SemaException
    {
        public DetectionHaltedException(DetectionType detectionType, Exception innerException)
            : base($"The {detectionType} detection stopped before it ended.", innerException)
        {
            DetectionType = detectionType;
        }

        public DetectionType DetectionType { get; }
    }
}
