/*
 * Page contract exposing only DataContext, where a view model is attached.
 */
namespace UiPath.Studio.Shell.Onboarding.Views
{
    public interface IPageControl
    {
        object DataContext { set; get; }

    }
}
