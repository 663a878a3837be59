namespace UiPath.MobileAutomation.Models.Actions
{
    /// <summary>
    /// Base of the target requests.
    /// </summary>
    public class TargetModel
    {
    }
}
