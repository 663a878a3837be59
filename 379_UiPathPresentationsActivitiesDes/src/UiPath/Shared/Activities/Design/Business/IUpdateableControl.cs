/*
 * Contract for a control that exposes a single parameterless Update call.
 */
namespace UiPath.Shared.Activities.Design.Business
{
    internal interface IUpdateableControl
    {
        void Update();
    }
}
