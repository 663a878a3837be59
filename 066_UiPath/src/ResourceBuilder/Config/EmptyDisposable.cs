/*
 * One shared IDisposable whose Dispose does nothing, for handles nobody needs to release.
 */
namespace UiPath.ResourceBuilder.Config;

internal sealed class EmptyDisposable: IDisposable
{
    public static EmptyDisposable Instance { get; } = new EmptyDisposable();

    private EmptyDisposable() { }

    public void Dispose() { }
}
