using UiPath.Studio.Shell.Services.Interfaces;
using UiPath.Studio.Shell.WebProjects.Models;

namespace UiPath.Studio.Shell.WebProjects.Services;

public interface IStudioWebParseService : IParseArgumentsHandler<StudioWebArgs>
{
    /// <summary>
    /// The argument selector this handler responds to.
    /// </summary>
    public const string Selector = "open-project";
}
