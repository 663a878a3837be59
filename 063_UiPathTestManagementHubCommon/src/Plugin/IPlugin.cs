/*
 * Minimal plugin contract: a name and a description.
 */
namespace UiPath.TestManagementHub.Common.Plugin;

public interface IPlugin
{
    string Name { get; }
    string Description { get; }
}
