using UiPath.Studio.Shell.Services.Interfaces;
using UiPath.Studio.Shell.WebProjects.Models;

namespace UiPath.Studio.Shell.WebProjects.Services;

public interface IStudioWebParseService : IParseArgumentsHandler<StudioWebArgs>
{
}

public static class StudioWebParseSelector
{
    /// <summary>
    /// The argument selector this handler responds to (an interface holds no constant on .NET Framework).
    /// </summary>
    public const string Selector = "open-project";
}
