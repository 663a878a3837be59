/*
 * Declares one asynchronous method that builds steps from a task capture recording command and
 * returns an int.
 */
using System.Threading.Tasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

namespace UiPath.TestManagementHub.TestManagement.Services;

public interface ITestStepFacade
{
    Task<int> CreateFromTaskCaptureRecordingAsync(CreateStepsFromTaskCaptureRecording createSteps);
}
