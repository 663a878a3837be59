/*
 * Declares a factory method that produces an IPageControl page.
 */
using UiPath.Studio.Shell.GettingStarted.Views;

namespace UiPath.Studio.Shell.GettingStarted.ViewModels
{
    public interface ICreatePageControl
    {
        IPageControl CreatePage();
    }
}
