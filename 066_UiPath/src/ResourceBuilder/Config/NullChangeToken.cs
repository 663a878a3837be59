/*
 * A change token that never changes. A registered callback is not stored, so it is never invoked,
 * and registration returns a shared handle whose disposal does nothing.
 */
using Microsoft.Extensions.Primitives;

namespace UiPath.ResourceBuilder.Config;

public class NullChangeToken : IChangeToken
{
    private NullChangeToken()
    {
    }

    public static NullChangeToken Singleton { get; } = new NullChangeToken();
    public bool HasChanged => false;
    public bool ActiveChangeCallbacks => false;

    public IDisposable RegisterChangeCallback(Action<object> callback, object state)
    {
        return EmptyDisposable.Instance;
    }
}
