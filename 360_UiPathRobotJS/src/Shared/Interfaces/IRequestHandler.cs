using System.Threading.Tasks;

namespace UiPath.RobotJS.Shared.Interfaces;

/// <summary>
/// Answers the requests whose path is its name.
/// </summary>
public interface IRequestHandler
{
    string Name { get; }

    Task Handle(IHttpListenerContext context);
}
