/*
 * Looks up a string by its name.
 */
namespace UiPath.Studio.Plugin.Workflow
{
    public interface IResourceManager
    {
        string GetString(string name);
    }
}
