namespace UiPath.Studio.App.Desktop.MVVM.Services
{
    public class DispatcherFactory : IDispatcherFactory
    {
    }
}
