/*
 * Each call builds a new FormView with its own browser.
 */
namespace UiPath.Callout.CalloutForm
{
    public class FormViewFactory
    {
        public static Interface.IFormView GetFormView()
        {
            return new FormView();
        }
    }
}
