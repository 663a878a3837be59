/*
 * Adds nothing to TargetModel; only its type differs.
 */
namespace UiPath.MobileAutomation.Models.Actions
{
    public class GetNativeTargetModel : TargetModel
    {}
}
