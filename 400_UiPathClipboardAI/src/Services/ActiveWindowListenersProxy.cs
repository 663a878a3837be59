using UiPath.ClipboardAI.Services.Contracts;

namespace UiPath.ClipboardAI.Services;

/// <summary>
/// Holds the active window listeners until the trigger provider exists (it is made later, and lazily), then hands
/// them to it; listeners registered after that go to the provider straight away.
/// </summary>
internal class ActiveWindowListenersProxy : IActiveWindowListenersProxy
{
    private readonly List<IActiveWindowCoreListener> _listeners = new();
    private readonly object _lock = new();
    private IActiveWindowTriggerProvider _provider;

    public void RegisterListener(IActiveWindowCoreListener listener)
    {
        lock (_lock)
        {
            if (_provider == null)
            {
                _listeners.Add(listener);
                return;
            }
        }

        _provider.RegisterListener(listener);
    }

    public void RegisterProvider(IActiveWindowTriggerProvider provider)
    {
        IActiveWindowCoreListener[] waiting;
        lock (_lock)
        {
            _provider = provider;
            waiting = _listeners.ToArray();
            _listeners.Clear();
        }

        foreach (var listener in waiting)
        {
            provider.RegisterListener(listener);
        }
    }
}
