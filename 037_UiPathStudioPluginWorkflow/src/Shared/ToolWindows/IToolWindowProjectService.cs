/*
 * Declares one parameterless asynchronous operation that brings focus to the properties window.
 */
using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.Workflow.Shared.ToolWindows;

public interface IToolWindowProjectService
{
    Task FocusPropertiesWindow();
}
