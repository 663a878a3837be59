using UiPath.Callout.Interface;

namespace UiPath.Callout.CallOutWindow
{
    public class CalloutControllerFactory
    {
        public static ICallOutController GetCalloutController(IFormView formView)
        {
            return new CallOutController(formView);
        }
    }
}
