/*
 * Action types with the explicit values 2 and 3. No member has the value 0, so a default value
 * matches no member.
 */
namespace UiPath.IntelligentOCR.Activities.Actions.Model
{
    public enum DocumentActionType
    {
        Validation = 2,
        Classification = 3,
    }
}
