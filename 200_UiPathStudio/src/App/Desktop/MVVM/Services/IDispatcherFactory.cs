namespace UiPath.Studio.App.Desktop.MVVM.Services
{
    /// <summary>Makes the dispatchers of the studio's windows.</summary>
    public interface IDispatcherFactory
    {
    }
}
