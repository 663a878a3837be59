/*
 * Four action priority levels, with implicit values from 0 (Low) to 3 (Critical).
 */
namespace UiPath.IntelligentOCR.Activities.Actions.Model
{
    public enum DocumentActionPriority
    {
        Low,
        Medium,
        High,
        Critical
    }
}
