using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions.TestingHelpers;
using System.Linq;
using System.Threading.Tasks;
using ClosedXML.Excel;
using Moq;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Models;
using UiPath.Studio.Plugin.Workflow.Execution.Services;
using UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage;
using UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.QA.Mocking.Services;
using UiPath.Studio.Plugin.Workflow.QA.Services;
using Xunit;

namespace Enterprise.Tests.P398
{
    /// <summary>
    /// The test automation plug-in: running a test case once per data variation, the coverage filter, the spreadsheet import of data variations and the mock settings file.
    /// </summary>
    public class QATests
    {
        private sealed class Runs
        {
            public readonly Mock<IExecutionManagerService> Executions = new Mock<IExecutionManagerService>();
            public readonly Mock<IExecutionValidationService> Validation = new Mock<IExecutionValidationService>();
            public readonly Mock<IMessageBoxService> MessageBoxes = new Mock<IMessageBoxService>();
            public readonly List<ExecutionParameters> Started = new List<ExecutionParameters>();
            public readonly MultiExecutionManagerService Service;

            public Runs(ValidationOperationStatus validation)
            {
                Validation.Setup(v => v.ValidateAsync(It.IsAny<IEnumerable<IDocument>>()))
                    .ReturnsAsync(new ValidationOperationResult(validation, null));
                Executions.Setup(e => e.ProcessExecutionCommand(It.IsAny<ExecutionCommand>(), It.IsAny<object>(), It.IsAny<object>()))
                    .Callback<ExecutionCommand, object, object>((c, t, p) => Started.Add((ExecutionParameters)p))
                    .Returns(Task.CompletedTask);
                Service = new MultiExecutionManagerService(Mock.Of<IDocumentService>(), Executions.Object, Validation.Object,
                    Mock.Of<IDispatcherService>(), MessageBoxes.Object, Mock.Of<IErrorsServicesRepository>(), Mock.Of<ILoadingFormService>());
            }
        }

        private static readonly IDictionary<string, object>[] Variations =
        {
            new Dictionary<string, object> { ["in_Name"] = "a" },
            new Dictionary<string, object> { ["in_Name"] = "b" },
            new Dictionary<string, object> { ["in_Name"] = "c" },
        };

        [Fact]
        public async Task A_test_case_runs_once_per_data_variation_in_one_batch_validated_once()
        {
            var runs = new Runs(ValidationOperationStatus.Success);

            await runs.Service.ExecuteTestCaseWithDataVariation(ExecutionCommand.Start, Mock.Of<IDocument>(), Variations);

            Assert.Equal(Variations, runs.Started.Select(p => p.InputArguments));
            Assert.Equal(new[] { true, false, false }, runs.Started.Select(p => p.FirstExecutionInBatch));
            Assert.Equal(new[] { false, false, true }, runs.Started.Select(p => p.LastExecutionInBatch));
            Assert.All(runs.Started, p => Assert.True(p.WaitForCompletion && !p.ShouldValidateFile));
            runs.Validation.Verify(v => v.ValidateAsync(It.IsAny<IEnumerable<IDocument>>()), Times.Once);
        }

        [Fact]
        public async Task The_batch_stops_after_a_failed_run_or_a_stop_request_and_nothing_runs_when_validation_fails()
        {
            var failing = new Runs(ValidationOperationStatus.Success);
            failing.Executions.Setup(e => e.ProcessExecutionCommand(It.IsAny<ExecutionCommand>(), It.IsAny<object>(), It.IsAny<object>()))
                .Callback<ExecutionCommand, object, object>((c, t, p) =>
                {
                    failing.Started.Add((ExecutionParameters)p);
                    failing.Executions.Raise(e => e.ErrorReceived += null, new ErrorArgs("boom", null));
                })
                .Returns(Task.CompletedTask);
            await failing.Service.ExecuteTestCaseWithDataVariation(ExecutionCommand.Start, Mock.Of<IDocument>(), Variations);
            Assert.Single(failing.Started);

            var stopped = new Runs(ValidationOperationStatus.Success);
            stopped.Executions.Setup(e => e.ProcessExecutionCommand(It.IsAny<ExecutionCommand>(), It.IsAny<object>(), It.IsAny<object>()))
                .Callback<ExecutionCommand, object, object>((c, t, p) =>
                {
                    stopped.Started.Add((ExecutionParameters)p);
                    if (stopped.Started.Count == 2)
                    {
                        stopped.Executions.Raise(e => e.StopRequested += null, EventArgs.Empty);
                    }
                })
                .Returns(Task.CompletedTask);
            await stopped.Service.ExecuteTestCaseWithDataVariation(ExecutionCommand.Start, Mock.Of<IDocument>(), Variations);
            Assert.Equal(2, stopped.Started.Count);

            var invalid = new Runs(ValidationOperationStatus.Failed);
            await invalid.Service.ExecuteTestCaseWithDataVariation(ExecutionCommand.Start, Mock.Of<IDocument>(), Variations);
            Assert.Empty(invalid.Started);
        }

        [Fact]
        public void The_coverage_filter_hides_and_shows_again_the_covered_and_the_uncovered_marks_already_made()
        {
            var covered = new ActivityExecutionTrail("Assign_1", "/p/Main.xaml", ActivityMarkType.Ghost);
            var uncovered = new ActivityExecutionTrail("Log_1", "/p/Main.xaml", ActivityMarkType.Seen);
            var inner = new Mock<IExecutionTrailService>();
            inner.Setup(i => i.GetExecutionTrails()).Returns(new Dictionary<string, HashSet<ActivityExecutionTrail>>
            {
                ["/p/Main.xaml"] = new HashSet<ActivityExecutionTrail> { covered, uncovered }
            });
            var domains = new Mock<IAppDomainController>();
            domains.Setup(d => d.IsChildAppDomainCreated).Returns(true);
            domains.Setup(d => d.GetService<IExecutionTrailService>()).Returns(inner.Object);
            var coverage = new ActivityCoverageService(domains.Object, Mock.Of<IDocumentService>(), Mock.Of<IDispatcherService>(), null,
                Mock.Of<IProjectService>(), null, null, Mock.Of<IDesignerFindService>());

            coverage.SetCoverageFilter(ActivityCoverageFilter.Uncovered);
            Assert.Equal(new[] { ActivityMarkType.Hidden, ActivityMarkType.Seen }, new[] { covered.TrailType, uncovered.TrailType });

            coverage.SetCoverageFilter(ActivityCoverageFilter.Covered);
            Assert.Equal(new[] { ActivityMarkType.Ghost, ActivityMarkType.SeenHidden }, new[] { covered.TrailType, uncovered.TrailType });

            coverage.SetCoverageFilter(ActivityCoverageFilter.Covered | ActivityCoverageFilter.Uncovered);
            Assert.Equal(new[] { ActivityMarkType.Ghost, ActivityMarkType.Seen }, new[] { covered.TrailType, uncovered.TrailType });
        }

        [Fact]
        public void A_spreadsheet_gives_its_sheets_and_a_sheet_its_rows_under_its_header_names()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            try
            {
                using (var workbook = new XLWorkbook())
                {
                    var data = workbook.AddWorksheet("Data");
                    data.Cell(1, 1).Value = "Name";
                    data.Cell(1, 2).Value = "Age";
                    data.Cell(2, 1).Value = "Ann";
                    data.Cell(2, 2).Value = 31;
                    data.Cell(3, 1).Value = "Bob";
                    data.Cell(3, 2).Value = 42;
                    workbook.AddWorksheet("Empty");
                    workbook.SaveAs(path);
                }
                var excel = new ExcelService(new System.IO.Abstractions.FileSystem());

                var table = excel.GetDataFromExcelSheet(path, "Data");

                Assert.Equal(new[] { "Data", "Empty" }, excel.GetSheetsFromExcelFile(path));
                Assert.Equal(new[] { "Name", "Age" }, table.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName));
                Assert.Equal(new[] { "Ann", "Bob" }, table.Rows.Cast<System.Data.DataRow>().Select(r => r["Name"]));
                Assert.Equal("42", table.Rows[1]["Age"]);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void A_spreadsheet_that_cant_be_imported_says_why_for_a_missing_file_sheet_or_content()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            try
            {
                using (var workbook = new XLWorkbook())
                {
                    workbook.AddWorksheet("Data").Cell(1, 1).Value = "Name";
                    workbook.AddWorksheet("Empty");
                    workbook.SaveAs(path);
                }
                var excel = new ExcelService(new System.IO.Abstractions.FileSystem());
                var strings = UiPath.Studio.Plugin.Workflow.QA.LocalizationResources.strings.ResourceManager;

                Assert.Equal(strings.GetString("ImportExcelDataWindow_Error_PathNotFound"),
                    Assert.Throws<ImportExcelException>(() => excel.GetSheetsFromExcelFile(path + ".none")).Message);
                Assert.Equal(strings.GetString("ImportExcelDataWindow_Error_SheetNotFound"),
                    Assert.Throws<ImportExcelException>(() => excel.GetDataFromExcelSheet(path, "data")).Message);
                Assert.Equal(strings.GetString("ImportExcelDataWindow_Error_SheetEmpty"),
                    Assert.Throws<ImportExcelException>(() => excel.GetDataFromExcelSheet(path, "Empty")).Message);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public async Task The_mock_settings_file_records_each_mock_by_project_relative_paths_and_follows_renames_and_removals()
        {
            var files = new Files();
            files.AddDirectory("/proj/Mocks");
            var settings = new MockingSettingsService(files);
            settings.InitializeProject("/proj");

            await settings.OnMockCreated("/proj/Main.xaml", "/proj/Mocks/MainMock.xaml");
            Assert.True(settings.IsMock("/proj/Mocks/MainMock.xaml"));
            Assert.Contains("Mocks/MainMock.xaml", files.File.ReadAllText("/proj/Mocks/mock_config.json").Replace("\\\\", "/"));

            await settings.OnMockedFileRenamed("/proj/Main.xaml", "/proj/Start.xaml");
            await settings.OnMockRenamed("/proj/Mocks/MainMock.xaml", "/proj/Mocks/StartMock.xaml");
            var reread = new MockingSettingsService(files);
            reread.InitializeProject("/proj");
            Assert.Equal(new[] { "Mocks/StartMock.xaml" }, reread.GetMocksForWorkflow("/proj/Start.xaml").Select(p => p.Replace('\\', '/')));
            Assert.Empty(reread.GetMocksForWorkflow("/proj/Main.xaml"));

            await reread.OnMockRemoved("/proj/Mocks/StartMock.xaml");
            Assert.False(reread.IsMock("/proj/Mocks/StartMock.xaml"));
        }

        private sealed class Files : MockFileSystem, IExtendedFileSystem
        {
            public event System.EventHandler<BeginAccessEventArgs> OnBeginAccess;
            public event System.EventHandler<System.IO.Abstractions.FileSystemInfoBase> OnEndAccess;
            public Task<IBeginAccessResult> BeginAccessAsync(IBeginAccessArgs args) => Task.FromResult<IBeginAccessResult>(new BeginAccessResult { AccessMode = args.DesiredAccess });
            public bool CanHandle(System.IO.Abstractions.FileSystemInfoBase path) => true;
            public Task<bool> CanHandleAsync(System.IO.Abstractions.FileSystemInfoBase path) => Task.FromResult(true);
            public void Delete(System.IO.Abstractions.FileSystemInfoBase item) => throw new NotSupportedException();
            public Task DeleteAsync(System.IO.Abstractions.FileSystemInfoBase item) => throw new NotSupportedException();
            public Task EndAccessAsync(IEndAccessArgs args) => Task.CompletedTask;
            public IEnumerable<IIsEditingAllowedResult> IsEditingAllowed(System.IO.Abstractions.FileSystemInfoBase path) => new IIsEditingAllowedResult[0];
            public void Move(System.IO.Abstractions.FileSystemInfoBase from, System.IO.Abstractions.FileSystemInfoBase to) => throw new NotSupportedException();
            public Task MoveAsync(System.IO.Abstractions.FileSystemInfoBase from, System.IO.Abstractions.FileSystemInfoBase to) => throw new NotSupportedException();
            public void SendToTrash(System.IO.Abstractions.FileSystemInfoBase fileInfo) => throw new NotSupportedException();
            private readonly UiPath.Studio.Contracts.FileSystem.ServiceRepository _services = new UiPath.Studio.Contracts.FileSystem.ServiceRepository();
            public IEnumerable<T> EnumerateRegisteredServices<T>() where T : class => _services.EnumerateRegisteredServices<T>();
            public void RegisterService<T>(T service, ServicePriority priority = ServicePriority.Default) where T : class => _services.RegisterService(service, priority);
            public void UnregisterService<T>(T service) where T : class => _services.UnregisterService(service);
        }
    }
}
