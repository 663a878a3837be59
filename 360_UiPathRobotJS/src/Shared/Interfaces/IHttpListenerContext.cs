namespace UiPath.RobotJS.Shared.Interfaces;

/// <summary>
/// The listener context of a request: the browser-invocation library's request, response and user.
/// </summary>
public interface IHttpListenerContext : UiPath.BrowserInvocation.Shared.Interfaces.IHttpListenerContext
{
}
