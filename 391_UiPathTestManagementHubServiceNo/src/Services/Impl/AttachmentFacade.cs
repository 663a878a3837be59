/*
 * Streams the attachments for one test case log: first each screenshot linked to its assertions,
 * then one UTF-8 text file with the assertions laid out as a table. The orchestrator service
 * resolves the execution ID and folder keys, and those feed both the assertion lookup and the
 * screenshot download. Screenshots are yielded as they arrive and also kept in a list, so that
 * assertion rows can later cite their file names. Consumers must enumerate to the end to receive
 * the assertion file.
 */
using System.Runtime.CompilerServices;
using System.Text;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Services;
using UiPath.TestManagementHub.ServiceNow.Connector.Extensions;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Services.Impl;

public class AttachmentFacade : IAttachmentFacade
{
    private readonly IServiceProxy<IOrchestratorSharedService> _orchestratorSharedService;

    /// <summary>
    /// Takes the variation ID, the 1-based screenshot index and the extension, e.g. "v1", 2 and
    /// ".png" give "screenshot_variation-v1_2.png".
    /// </summary>
    public const string ScreenshotNameDataVariationTemplate = "screenshot_variation-{0}_{1}{2}";
    private const string ScreenshotNameTemplate = "screenshot_{0}{1}";
    public const string AssertionFileName = "Assertions.txt";

    public AttachmentFacade(IServiceProxy<IOrchestratorSharedService> orchestratorSharedService)
    {
        _orchestratorSharedService = orchestratorSharedService ?? throw new ArgumentNullException(nameof(orchestratorSharedService));
    }

    public async IAsyncEnumerable<AttachmentContentDto> GetAttachmentsForLogAsync(TestCaseLogDto testCaseLog)
    {
        // A null log gives an empty sequence instead of an exception.
        if(testCaseLog is null)
        {
            yield break;
        }

        var assertionBuilder = new StringBuilder();
        var hasDataVariation = !string.IsNullOrEmpty(testCaseLog.VariationId);

        AttachmentContentDto? assertionAttachmentContentDto = null;
        var executionIdWithFolderKeys = await _orchestratorSharedService.Service
            .GetTestCaseExecutionIdAndFolderKeysAsync(testCaseLog.TestCaseId, testCaseLog.TestExecutionId, testCaseLog.VariationId);
        // If no execution is found, nothing is yielded, not even the assertion file.
        if (executionIdWithFolderKeys == null)
        {
            yield break;
        }
        var assertions = (await _orchestratorSharedService.Service.GetAssertionsByTestCaseLogAsync(executionIdWithFolderKeys)).ToList();
        // The IDs of assertions with screenshots double as the library asset IDs used to fetch the
        // screenshots.
        var libraryAssetIds = assertions
            .Where(a => a.HasScreenshot)
            .Select(a => a.Id).ToList();
        var attachmentContents = new List<AttachmentContentDto>();
        if (libraryAssetIds.Any())
        {
            // Pre-incremented below, so file names are numbered from 1.
            int idx = 0;
            await foreach (var screenShot in _orchestratorSharedService.Service
                               .GetScreenshotsByTestCaseLogAsync(libraryAssetIds, executionIdWithFolderKeys.FolderKeys))
            {
                var attachmentContent = CreateAttachmentContentDto(screenShot, hasDataVariation, testCaseLog.VariationId, ++idx);
                attachmentContents.Add(attachmentContent);
                yield return attachmentContent;
            }

        }

        // Runs only after the screenshot stream has finished, because rows index into the
        // collected screenshot list.
        AddAssertionLogs(assertionBuilder, assertions, testCaseLog, hasDataVariation, attachmentContents);

        if (assertionBuilder.Length > 0)
        {
            yield return CreateAssertionFile(assertionBuilder);
        }
    }

    private static AttachmentContentDto CreateAssertionFile(StringBuilder builderForVariations)
    {
        var assertionString = builderForVariations.ToString();
        // The text is UTF-8 encoded and then Base64 encoded to fill the same field screenshots
        // use.
        var content = Convert.ToBase64String(Encoding.UTF8.GetBytes(assertionString));

        var attachmentContentDto = new AttachmentContentDto
        {
            Base64 = content,
            FileName = AssertionFileName,
        };
        return attachmentContentDto;
    }

    private static AttachmentContentDto CreateAttachmentContentDto(AttachmentContentDto screenShot, bool hasDataVariation, string variationId, int idx)
    {
        // A content type the mapper cannot resolve falls back to ".jpg".
        var extension = MimeTypeMapper.GetExtensionFor(screenShot.ContentType) ?? ".jpg";
        var attachmentContentDto = new AttachmentContentDto
        {
            Base64 = screenShot.Base64,
            ContentType = screenShot.ContentType,
            FileName = hasDataVariation ?
                string.Format(ScreenshotNameDataVariationTemplate, variationId, idx, extension) :
                string.Format(ScreenshotNameTemplate, idx, extension)
        };
        return attachmentContentDto;
    }

    private void AddAssertionLogs(StringBuilder builder,
        IList<TestCaseAssertionDto> assertions,
        TestCaseLogDto variation,
        bool hasDataVariation,
        List<AttachmentContentDto> attachmentContents)
    {
        // With no assertions the builder stays empty, so the caller skips the assertion file.
        if (!assertions.Any()) return;

        if (hasDataVariation)
        {
            builder.AppendLine($"Data Variation ID: {variation.VariationId} - {variation.Result}");
        }

        builder.AppendLine("|Date|Message|Result|");
        // A separate counter moves only on screenshot-bearing assertions, pairing the nth such
        // assertion with the nth collected screenshot.
        var attachmentIdx = 0;
        foreach (var assertion in assertions)
        {
            var tableRow = BuildTableRow(variation, assertion, assertion.HasScreenshot ? attachmentContents[attachmentIdx++] : null );
            builder.AppendLine(tableRow);
        }
        // A blank line closes the table.
        builder.AppendLine();
    }

    private static string BuildTableRow(TestCaseLogDto variation, TestCaseAssertionDto assertion, AttachmentContentDto? screenshotContent = null)
    {
        // Every row uses the log's execution end time, not a time per assertion.
        var date = variation.ExecutionEnd.ToServiceNowDateTimeString();
        var result = assertion.Succeeded ? "Success" : "Failed";
        var screenshotDisplayMessage = string.Empty;
        if (assertion.HasScreenshot)
        {
            // Rows cite the generated file name, e.g. "screenshot_2.jpg", so readers can match
            // them to the uploaded attachment.
            screenshotDisplayMessage = " [Screenshot ID: " + screenshotContent.FileName + "]";
        }
        //Date|Message|Result
        var tableEntryString = $"|{date}|{assertion.Message} - {assertion.Payload}{screenshotDisplayMessage}|{result}|";
        return tableEntryString;
    }
}
