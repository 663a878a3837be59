/*
 * Serves the artifacts of a single test case log: its assertions, robot logs and execution record.
 * Assertions come from the assertion service. For assertions that have an attachment, the
 * attachment is looked up through the proxied attachment service, and a download URL and file name
 * are added to the assertion. A second path renders the same assertions as a Markdown table. Robot
 * logs and the execution record are passed straight through from their own services.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

[UnitOfWork]
public class TestCaseLogArtifactsService : ITestCaseLogArtifactsService
{
    /// <summary>
    /// Format placeholders in order: project id, test case log id, assertion id. The result is
    /// appended to the backend absolute URL.
    /// </summary>
    private const string TestCaseLogArtifactEndpoint = "/api/v2/{0}/testcaselogartifacts/{1}/assertions/{2}/downloadscreenshot";
    
    private readonly ITestCaseLogAssertionService _assertionService;

    private readonly IServiceProxy<IAssertionAttachmentService> _assertionAttachmentServiceProxy;

    private readonly IRobotLogsService _robotLogsService;

    private readonly Abstractions.ServiceInterfaces.ITestCaseLogService _testCaseLogService;

    private readonly IApplicationRoutingService _applicationRoutingService;

    private readonly IServiceUtilities<TestCaseLogArtifactsService> _serviceUtilities;

    public TestCaseLogArtifactsService(
        IServiceUtilities<TestCaseLogArtifactsService> serviceUtilities,
        ITestCaseLogAssertionService assertionService, 
        IRobotLogsService robotLogsService, 
        Abstractions.ServiceInterfaces.ITestCaseLogService testCaseLogService,
        IServiceProxy<IAssertionAttachmentService> assertionAttachmentServiceProxy,
        IApplicationRoutingService applicationRoutingService)
    {
        _serviceUtilities = serviceUtilities;
        _assertionService = assertionService;
        _robotLogsService = robotLogsService;
        _testCaseLogService = testCaseLogService;
        _assertionAttachmentServiceProxy = assertionAttachmentServiceProxy;
        _applicationRoutingService = applicationRoutingService;
    }

    public async Task<IEnumerable<TestCaseLogAssertionDto>> GetAssertionsByTestCaseLogIdAsync(Guid testCaseLogId)
    {
        var assertions = await _assertionService.GetAllAsync(testCaseLogId);

        // Only assertions flagged as having an attachment are sent to the attachment lookup.
        var assertionIdsWithScreenshots = assertions.Where(l => l.HasAttachment)
            .Select(x => x.Id)
            .ToList();

        // The page size is set to the number of assertions, so with at most one attachment per
        // assertion every match fits in one page.
        var screenshotsPagingModel = await _assertionAttachmentServiceProxy.Service.GetAssertionAttachmentsByAssertionIdsAsync(assertionIdsWithScreenshots,
            new PagingSortingRequestModel
            {
                Top = assertions.Count()
            });
        
        // Keyed by assertion id. ToDictionary throws if two attachments share an assertion id.
        var assertionIdScreenshotMap = screenshotsPagingModel.Items.ToDictionary(s => s.AssertionId);

        // The counter is captured by the lazy Select below, so it moves forward each time an item
        // is produced during enumeration.
        var assertionNumber = 0;
        return assertions.Select(assertion =>
        {
            // The counter goes up before the attachment check, so numbering follows each
            // assertion's position in the list. If the third assertion is the first with a
            // screenshot, it still gets Assertion_3.jpg.
            assertionNumber += 1;
            // Assertions without a flag or without a matching attachment are returned unchanged,
            // with no Screenshot set.
            if (!assertion.HasAttachment || !assertionIdScreenshotMap.TryGetValue(assertion.Id, out var screenshot))
            {
                return assertion;
            }

            // Example: backend URL plus
            // /api/v2/{projectId}/testcaselogartifacts/{logId}/assertions/{assertionId}/downloadscreenshot,
            // with the project id taken from the current operation context.
            var url = _applicationRoutingService.GetBackendAbsoluteUrl() +
                      string.Format(CultureInfo.InvariantCulture,
                          TestCaseLogArtifactEndpoint,
                          _serviceUtilities.OperationContextAccessor.OperationContext.ProjectId, testCaseLogId, assertion.Id);
            
            assertion.Screenshot = new AssertionScreenshotDto
            {
                Url = url, FileName = AssertionScreenshotNameGenerator(assertionNumber),
                FileSize = screenshot.FileSize
            };

            return assertion;
        });
    }

    public async Task<string> GetAssertionsByTestCaseLogIdInMarkdownFormatAsync(Guid testCaseLogId)
    {
        var assertions =
            await _assertionService.GetAllAsync(testCaseLogId);

        return CreateAssertionMarkdownTable(assertions);
    }

    public async Task<IEnumerable<RobotLogsDto>> GetRobotLogsByTestCaseLogIdAsync(Guid testCaseLogId)
    {
        return await _robotLogsService.GetRobotLogsByTestCaseLogIdAsync(testCaseLogId);
    }

    public async Task<TestCaseLogDto> GetTestCaseExecutionByTestCaseLogIdAsync(Guid testCaseLogId)
    {
        return await _testCaseLogService.GetByIdAsync(testCaseLogId, true);
    }

    private static string AssertionScreenshotNameGenerator(int assertionNumber) => $"Assertion_{assertionNumber}.jpg";

    /// <summary>
    /// Returns an empty string when there are no assertions. Otherwise it returns a header row, a
    /// separator row and one row per assertion, each row ending with a line break.
    /// </summary>
    private static string CreateAssertionMarkdownTable(IEnumerable<TestCaseLogAssertionDto> assertionsEnumerable)
    {
        // The assertions are materialised once, so the emptiness check and the indexed loop read
        // the same items.
        var assertions = assertionsEnumerable.ToArray();
        
        if (!assertions.Any())
        {
            return string.Empty;
        }

        var columnsName = new[]
        {
            "#", 
            Resources.AssertionResult,
            Resources.AssertionName,
            Resources.AssertionMessage
        };

        var stringBuilder = new StringBuilder();
        
        stringBuilder.AppendLine("| " + string.Join(" | ", columnsName) + " |");
        // The separator row holds one "---" cell per header column.
        stringBuilder.AppendLine("| " + string.Join(" | ", columnsName.Select(_ => "---")) + " |");

        for (var i = 0; i < assertions.Length; i++)
        {
            var assertion = assertions[i];

            // Rows are numbered from 1. Message and payload are escaped so that they cannot break
            // the table layout.
            var rowValues = new[]
            {
                $"{i + 1}", 
                assertion.Succeeded ? Resources.AssertionPassed : Resources.AssertionFailed, 
                FormatMarkdownContent(assertion.Message), 
                FormatMarkdownContent(assertion.Payload)
            };
            
            stringBuilder.AppendLine("| " + string.Join(" | ", rowValues) + " |");
        }

        return stringBuilder.ToString();
    }

    /// <summary>
    /// Null or whitespace-only text becomes an empty cell.
    /// </summary>
    private static string FormatMarkdownContent(string str)
    {
        if (str.IsNullOrWhiteSpace())
        {
            return string.Empty;
        }
        
        // Pipes are escaped so they are not read as cell separators.
        str = str.Replace("|", "\\|");
        // CRLF and LF line breaks become spaces, so each row stays on one line. For example,
        // "a|b\nc" becomes "a\|b c". A lone CR is left as it is.
        str = string.Join(" ", str.Split(["\r\n", "\n"], StringSplitOptions.None));
        return str;
    }
}
