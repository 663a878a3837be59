/*
 * Lets a view model build its own page; may return null.
 */
using UiPath.Studio.Shell.Onboarding.Views;

namespace UiPath.Studio.Shell.Onboarding.ViewModels
{
    public interface ICreatePageControl
    {
        IPageControl CreatePage();
    }
}
