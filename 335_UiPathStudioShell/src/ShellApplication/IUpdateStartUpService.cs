/*
 * Declares a check that decides from command-line arguments whether a shutdown is needed.
 */
namespace UiPath.Studio.Shell.ShellApplication
{
    public interface IUpdateStartUpService
    {
        bool IsShutdownRequired(string[] args);
    }
}
