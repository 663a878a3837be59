/*
 * The converter maps a (generated workflow, generated activity id) pair to a ConvertResult, and
 * the service takes one through SetConverter and offers Convert over a (file path, activity id)
 * pair.
 */
namespace UiPath.Studio.Plugin.Workflow.Debugger.Common.Services
{
    public interface IWorkflowContextConverter
    {
        ConvertResult Convert((string generatedWorkflow, string generatedActivityId) input);
    }

    public interface IWorkflowContextConverterService
    {
        void SetConverter(IWorkflowContextConverter converter);

        void Reset();

        ConvertResult Convert((string FilePath, string ActivityId) input);

        bool HasConverter { get; }
    }
}
