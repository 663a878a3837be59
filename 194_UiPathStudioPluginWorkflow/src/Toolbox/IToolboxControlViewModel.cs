/*
 * Lets a toolbox view model be asked to focus a given web service reference.
 */
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Toolbox
{
    interface IToolboxControlViewModel
    {
        void FocusWebService(IWebServiceReference webService);
    }
}
