using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Services.Impl
{
    public class AttachmentFacade : IAttachmentFacade
    {
        private readonly IServiceProxy<IOrchestratorSharedService> _orchestratorSharedService;
        public const string ScreenshotNameDataVariationTemplate = "screenshot_variation-{0}_{1}{2}";
        public const string ScreenshotNameTemplate = "screenshot_{0}{1}";
        public const string AssertionFileName = "Assertions.txt";

        public AttachmentFacade(IServiceProxy<IOrchestratorSharedService> orchestratorSharedService)
        {
            _orchestratorSharedService = orchestratorSharedService ?? throw new ArgumentNullException(nameof(orchestratorSharedService));
        }

        public async IAsyncEnumerable<AttachmentContentDto> GetAttachmentsForLogs(IEnumerable<TestCaseLogDto> testCaseLogs)
        {
            StringBuilder builder = new StringBuilder();
            foreach (TestCaseLogDto testCaseLog in testCaseLogs)
            {
                var hasDataVariation = !string.IsNullOrEmpty(testCaseLog.VariationId);
                var result = await _orchestratorSharedService.Service.GetTestCaseExecutionIdAndFolderKeysAsync(testCaseLog.TestCaseId, testCaseLog.TestExecutionId,
                    testCaseLog.VariationId, false);

                if (result == null) continue;

                var entityAssertions = await _orchestratorSharedService.Service.GetAssertionsByTestCaseLogAsync(result);
                var entityAssertionList = entityAssertions.ToList();
                List<long> assertionIds = entityAssertionList.Where(a => a.HasScreenshot).Select(a => a.Id)
                    .ToList();

                var screenshotsContent = new List<AttachmentContentDto>();

                if (assertionIds.Any())
                {
                    var idx = 0;
                    await foreach (var screenshot in _orchestratorSharedService.Service.GetScreenshotsByTestCaseLogAsync(assertionIds, result.FolderKeys))
                    {
                        var screenshotContent = CreateAttachmentContentDto(screenshot, hasDataVariation, testCaseLog.VariationId, ++idx);
                        screenshotsContent.Add(screenshotContent);
                        yield return screenshotContent;
                    }
                }
                AddAssertionLogs(builder, entityAssertionList, testCaseLog, hasDataVariation, screenshotsContent);
            }

            if (builder.Length > 0)
            {
                yield return CreateAssertionFile(builder);
            }
        }

        private static AttachmentContentDto CreateAssertionFile(StringBuilder builderForVariations)
        {
            string base64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(builderForVariations.ToString()));
            var attachmentContentDto = new AttachmentContentDto
            {
                Base64 = base64,
                FileName = AssertionFileName
            };
            return attachmentContentDto;
        }

        private static AttachmentContentDto CreateAttachmentContentDto(AttachmentContentDto screenShot, bool hasDataVariation, string variationId, int idx)
        {
            var extension = MimeTypeMapper.GetExtensionFor(screenShot.ContentType) ?? ".jpg";
            var attachmentContentDto = new AttachmentContentDto
            {
                Base64 = screenShot.Base64,
                ContentType = screenShot.ContentType,
                FileName = hasDataVariation ?
                    string.Format(ScreenshotNameDataVariationTemplate, variationId, idx, extension) : string.Format(ScreenshotNameTemplate, idx, extension)
            };
            return attachmentContentDto;
        }

        private void AddAssertionLogs(StringBuilder builder, IList<TestCaseAssertionDto> assertions, TestCaseLogDto variation, bool hasDataVariation, List<AttachmentContentDto> attachmentContents)
        {
            if (!assertions.Any())
                return;
            if (hasDataVariation)
            {
                builder.AppendLine($"Data Variation ID: {variation.VariationId} - {variation.Result:G}");
            }
            if (assertions.Any())
            {
                builder.AppendLine($"|Date|Message|Result|");
                int idx = 0;
                foreach (TestCaseAssertionDto assertion in assertions)
                {
                    var newRow = BuildTableRow(variation, assertion, assertion.HasScreenshot ? attachmentContents[idx++] : null);
                    builder.AppendLine(newRow);
                }
            }
            builder.AppendLine();
        }
        private static string BuildTableRow(TestCaseLogDto variation, TestCaseAssertionDto assertion, AttachmentContentDto screenshotContent = null)
        {
            var date = variation.ExecutionEnd.HasValue ? variation.ExecutionEnd.Value.ToString("MM/dd/yyyy HH:mm:ss") : string.Empty;
            var result = assertion.Succeeded ? "Success" : "Failed";
            var screenshotId = string.Empty;
            if (assertion.HasScreenshot)
            {
                screenshotId = " [Screenshot ID: " + screenshotContent.FileName + "]";
            }
            var newRow = $"|{date}|{assertion.Message} - {assertion.Payload}{screenshotId}|{result}|";
            return newRow;
        }
    }
}
