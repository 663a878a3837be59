/*
 * Records the classifier's pick, the detection type that ran, and the types tried so far.
 */
using UiPath.Semantic.Activities.Enums;

namespace UiPath.Semantic.Activities.Models
{
    internal class ExtractorsEvent
    {
        public DetectionType? Classifier {  get; set; }
        public DetectionType? Executed { get; set; }
        public DetectionType[] History { get; set; }
    }
}
