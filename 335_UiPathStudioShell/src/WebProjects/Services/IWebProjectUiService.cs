namespace UiPath.Studio.Shell.WebProjects.Services;

/// <summary>
/// The web projects' part of the studio's window: the status bar item and the info bar of the
/// open web project, and the opening of a web project handed over by an address.
/// </summary>
public interface IWebProjectUiService
{
}
