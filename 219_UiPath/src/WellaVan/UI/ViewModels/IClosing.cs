/*
 * Lets closing logic ask a view model whether work is still running.
 */
namespace WellaVan.UI.ViewModels
{
    public interface IClosing
    {
        bool IsBusy { get; }
    }
}
