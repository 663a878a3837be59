namespace UiPath.UI.Shared
{
    /// <summary>
    /// The view models' property-change base, under the name the shared UI code gives it.
    /// </summary>
    public abstract class NotifyPropertyChangedImpl : UiPath.Studio.Contracts.BaseClasses.NotifyPropertyChangedImpl
    {
    }
}
