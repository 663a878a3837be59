/*
 * Three action states, with implicit values 0, 1 and 2 in the declared order.
 */
namespace UiPath.IntelligentOCR.Activities.Actions.Model
{
    public enum DocumentActionStatus
    {
        Unassigned,
        Pending,
        Completed
    }
}
