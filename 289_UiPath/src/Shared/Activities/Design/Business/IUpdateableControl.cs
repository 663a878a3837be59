/*
 * Declares a single Update method for controls that can refresh on request.
 */
namespace UiPath.Shared.Activities.Design.Business
{
    internal interface IUpdateableControl
    {
        void Update();
    }
}
