// Stand-in for the shared library's property-change base: the studio contracts' one under this name.
namespace UiPath.UI.Shared
{
    /// <summary>
    /// The view models' property-change base, under the name the shared UI code gives it.
    /// </summary>
    public abstract class NotifyPropertyChangedImpl : UiPath.Studio.Contracts.BaseClasses.NotifyPropertyChangedImpl
    {
    }
}
