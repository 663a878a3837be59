/*
 * Declares one asynchronous step that processes a GenerateTypeResult.
 */
using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Interfaces;

internal interface IJitAssemblyManager
{
    Task Process(GenerateTypeResult result);
}
