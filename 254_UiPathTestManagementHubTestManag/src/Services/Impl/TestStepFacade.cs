using Newtonsoft.Json;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.TaskCapture;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

/// <summary>
/// Turns the test case's TaskCapture recording into test steps: the step list is the recording's
/// hidden document.json, each step's title becoming the description and its description the
/// expected result; the steps are appended after the existing ones.
/// </summary>
public class TestStepFacade : ITestStepFacade
{
    private readonly IAttachmentService _attachmentService;
    private readonly ITestStepService _testStepService;

    public TestStepFacade(IAttachmentService attachmentService, ITestStepService testStepService)
    {
        _attachmentService = attachmentService ?? throw new ArgumentNullException(nameof(attachmentService));
        _testStepService = testStepService ?? throw new ArgumentNullException(nameof(testStepService));
    }

    /// <summary>
    /// A test case without a recording is not found.
    /// </summary>
    public async Task<int> CreateFromTaskCaptureRecordingAsync(CreateStepsFromTaskCaptureRecording createSteps)
    {
        var recordingFiles = await _attachmentService.GetAttachmentsForObjectIdAsync(createSteps.TestCaseId, AttachmentSource.TaskCapture, includeHidden: true);
        var stepDetails = recordingFiles
            .Where(file => string.Equals(file.FileName, TaskCaptureConstants.StepDetailsContainer, StringComparison.OrdinalIgnoreCase))
            .OrderByDescending(file => file.Created)
            .FirstOrDefault()
            ?? throw new CustomNotFoundException(ErrorCodes.Attachments_Attachment_Not_Found,
                new KeyValuePair<string, object>("testCaseId", createSteps.TestCaseId));

        var download = await _attachmentService.GetDownloadStreamForIdAsync(stepDetails.Id);
        TaskCaptureStepContainer container;
        await using (var stream = download.Stream)
        using (var reader = new StreamReader(stream))
        {
            container = JsonConvert.DeserializeObject<TaskCaptureStepContainer>(await reader.ReadToEndAsync());
        }

        var stepsToCreate = (container?.Steps ?? new List<TaskCaptureStep>())
            .Select(step => step.ExtractStepDetails())
            .Select((details, index) => new CreateTestStep
            {
                TestCaseId = createSteps.TestCaseId,
                OrderNo = index + 1,
                Description = details.Title,
                ExpectedResult = details.Description,
                CorrelationId = createSteps.CorrelationId
            })
            .ToList();

        if (stepsToCreate.Count == 0)
            return 0;

        var result = await _testStepService.CreateAllAsync(createSteps.TestCaseId, stepsToCreate);
        return result.SavedCount;
    }
}
