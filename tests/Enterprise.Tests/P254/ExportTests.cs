using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ClosedXML.Excel;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Services;
using Xunit;

namespace Enterprise.Tests.P254;

/// <summary>
/// The spreadsheet exports of a project's lists, read back as a spreadsheet program reads them;
/// one object a page, so that every export reads its list over several pages.
/// </summary>
public class ExportTests
{
    private const string FrontEnd = "https://tm.example";

    private static TestManagementHost Host() => new(("ApplicationConfiguration:MaxDownloadExcelObjectPerPage", "1"));

    /// <summary>
    /// The rows of the file's one sheet, the header row first, with the address each first cell links to.
    /// </summary>
    private static (string[][] Rows, string[] Links) Read(CustomFileDto file)
    {
        Assert.Equal("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", file.ContentType);
        using var workbook = new XLWorkbook(new MemoryStream(file.FileContents));
        var rows = workbook.Worksheet(1).RowsUsed().ToList();
        var columns = rows[0].LastCellUsed().Address.ColumnNumber;
        return (rows.Select(r => Enumerable.Range(1, columns).Select(c => r.Cell(c).GetFormattedString()).ToArray()).ToArray(),
            rows.Skip(1).Select(r => r.Cell(1).HasHyperlink ? r.Cell(1).GetHyperlink().ExternalAddress.ToString() : null).ToArray());
    }

    /// <summary>
    /// Every cell's text of the file's one sheet.
    /// </summary>
    internal static string[] Cells(byte[] contents)
    {
        using var workbook = new XLWorkbook(new MemoryStream(contents));
        return workbook.Worksheet(1).CellsUsed().Select(c => c.GetFormattedString()).ToArray();
    }

    [Fact]
    public async Task Test_cases_are_exported_each_linked_to_its_page_with_labels_and_whether_it_is_automated()
    {
        using var host = Host();
        using var request = host.Request();
        var project = await host.AddProject("PAY");
        var testCases = host.Get<ITestCaseService>();
        var card = (await testCases.CreateAsync(new CreateTestCase { ProjectId = project, Name = "Pay by card" })).Id;
        await testCases.CreateAsync(new CreateTestCase { ProjectId = project, Name = "Pay by cash", AutomationId = Guid.NewGuid() });
        await host.Get<IObjectLabelService>().AddLabelsForObjectIdsAsync(new BulkAddLabels { ProjectId = project, ObjectType = ObjectType.TestCase, ObjectIds = new[] { card }, Labels = new[] { "smoke" } });

        var file = await testCases.GetExportableFileAsync(new TestCasesFilterRequestModel { ProjectId = project, OrderBy = "Name asc" }, FrontEnd, "PAY");

        var (rows, links) = Read(file);
        Assert.StartsWith("PAY-TestCase-", file.FileName);
        Assert.Equal(new[] { "ObjKey", "Name", "Description", "Labels", "CreatedBy", "Created", "UpdatedBy", "Updated", "CustomFieldValue", "Requirements", "Manual", "Automated" }, rows[0]);
        Assert.Equal(new[] { ("PAY:1", "Pay by card", "smoke", "ada", "True", "False"), ("PAY:2", "Pay by cash", "automated", "ada", "False", "True") }, rows.Skip(1).Select(r => (r[0], r[1], r[3], r[4], r[10], r[11])));
        Assert.Equal(new[] { $"{FrontEnd}/PAY/testcase/PAY:1", $"{FrontEnd}/PAY/testcase/PAY:2" }, links);
    }

    [Fact]
    public async Task Requirements_are_exported_each_linked_to_its_page()
    {
        using var host = Host();
        using var request = host.Request();
        var project = await host.AddProject("PAY");
        var requirements = host.Get<IRequirementService>();
        await requirements.CreateAsync(new CreateRequirement { ProjectId = project, Name = "Refunds", Description = "within a day" });
        await requirements.CreateAsync(new CreateRequirement { ProjectId = project, Name = "Chargebacks" });

        var file = await requirements.GetExportableFileAsync(new RequirementsFilterRequestModel { ProjectId = project, OrderBy = "Name asc" }, FrontEnd, "PAY");

        var (rows, links) = Read(file);
        Assert.Equal(new[] { "ObjKey", "Name", "Description", "Labels", "CreatedBy", "Created", "UpdatedBy", "Updated", "CustomFieldValue" }, rows[0]);
        Assert.Equal(new[] { ("PAY:2", "Chargebacks"), ("PAY:1", "Refunds") }, rows.Skip(1).Select(r => (r[0], r[1])));
        Assert.Equal(new[] { $"{FrontEnd}/PAY/requirement/PAY:2", $"{FrontEnd}/PAY/requirement/PAY:1" }, links);
    }

    [Fact]
    public async Task Runs_and_the_results_of_a_run_are_exported_each_linked_to_its_page_without_the_columns_the_links_are_made_of()
    {
        using var host = Host();
        using var request = host.Request();
        var project = await host.AddProject("PAY");
        var testCases = new[] { "Pay by card", "Pay by cash" }.Select(n => host.Get<ITestCaseService>().CreateAsync(new CreateTestCase { ProjectId = project, Name = n }).Result.Id).ToArray();
        var testSet = (await host.Get<ITestSetService>().CreateAsync(new CreateTestSet { ProjectId = project, Name = "Smoke" })).Id;
        await host.Get<ITestSetService>().AssignTestCaseAsync(new AssignTestCasesToTestSet { TestSetId = testSet, TestCaseIds = testCases });
        var facade = host.Get<ITestExecutionFacade>();
        var execution = await host.Get<ITestSetService>().StartExecuteAsync(new ExecuteTestSet { Id = testSet });
        foreach (var (testCase, result) in new[] { (testCases[0], Result.Passed), (testCases[1], Result.Failed) })
        {
            await facade.StartTestCaseExecutionAsync(new StartTestCaseExecution { TestExecutionId = execution.Id, TestCaseId = testCase });
            await facade.FinishTestCaseExecutionAsync(new FinishTestCaseExecution { TestExecutionId = execution.Id, TestCaseId = testCase, Result = result, TestStepLogs = Array.Empty<TestStepLogDto>() });
        }
        await facade.FinishTestExecutionAsync(new FinishTestExecution { Id = execution.Id });

        var (runs, runLinks) = Read(await host.Get<ITestExecutionService>().GetExportableFileWithStatsAsync(new TestExecutionsFilterRequestModel { ProjectId = project }, FrontEnd, "PAY"));
        var (results, resultLinks) = Read(await host.Get<UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces.ITestCaseLogService>().GetExportableFileByExecutionIdAsync(execution.Id, new TestCaseLogsRequestModel(), FrontEnd, "PAY"));

        Assert.Equal(new[] { "Name", "Source", "Tests", "ExecutionFinished", "Duration", "ActivityStatus", "Results" }, runs[0]);
        Assert.Equal("Passed: 1 , Failed: 1", Assert.Single(runs.Skip(1))[6]);
        Assert.Equal(new[] { $"{FrontEnd}/PAY/testexecution/{execution.Id}" }, runLinks);
        Assert.Equal(new[] { "ObjKey", "TestCase", "TestExecutionName", "TestExecutionId", "ExecutionFinished", "Duration", "ExecutedBy", "Result" }, results[0]);
        Assert.Equal(new[] { ("PAY:1", "Pay by card", "Passed"), ("PAY:2", "Pay by cash", "Failed") }, results.Skip(1).Select(r => (r[0], r[1], r[7])).OrderBy(r => r.Item1));
        Assert.Equal(testCases.Select(t => $"{FrontEnd}/PAY/testexecution-results/{execution.Id}/{t}").OrderBy(l => l), resultLinks.OrderBy(l => l));
    }
}
