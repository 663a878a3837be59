using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Moq;
using UiPath.Shared.EnumerableExtensions;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.App.Desktop.NoOpImplementations;
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.FileSystem;
using UiPath.Studio.Contracts.Logs;
using UiPath.Studio.ContractsImplementations;
using UiPath.Studio.Core.CommonServices;
using Xunit;
using IPerformanceLog = UiPath.Studio.Contracts.IPerformanceLog;

namespace Enterprise.Tests.P132
{
    public class ValidationAndFileSystemTests
    {
        private sealed class Handler(AccessMode? mode, bool cancel = false) : IFileSystemOperations
        {
            public readonly List<string> Calls = new List<string>();

            public Task<IBeginAccessResult> BeginAccessAsync(IBeginAccessArgs args)
            {
                var result = new BeginAccessResult { AccessMode = mode };
                if (cancel)
                    result.Cancel();
                return Task.FromResult<IBeginAccessResult>(result);
            }

            public bool CanHandle(FileSystemInfoBase path) => true;
            public Task<bool> CanHandleAsync(FileSystemInfoBase path) => Task.FromResult(true);
            public void Delete(FileSystemInfoBase item) => Calls.Add("delete " + item.Name);
            public Task DeleteAsync(FileSystemInfoBase item) { Delete(item); return Task.CompletedTask; }

            public Task EndAccessAsync(IEndAccessArgs args)
            {
                Calls.Add("end " + args.Path.Name);
                return Task.CompletedTask;
            }

            public IEnumerable<IIsEditingAllowedResult> IsEditingAllowed(FileSystemInfoBase path) => Enumerable.Empty<IIsEditingAllowedResult>();
            public void Move(FileSystemInfoBase from, FileSystemInfoBase to) => Calls.Add("move " + from.Name + " " + to.Name);
            public Task MoveAsync(FileSystemInfoBase from, FileSystemInfoBase to) { Move(from, to); return Task.CompletedTask; }
            public void SendToTrash(FileSystemInfoBase fileInfo) => Calls.Add("trash " + fileInfo.Name);
        }

        [Fact]
        public async Task ExtendedFileSystemRoutesOperationsToTheFirstHandlerByPriority()
        {
            var root = Path.Combine(Path.GetTempPath(), "p132ext-" + Guid.NewGuid());
            Directory.CreateDirectory(Path.Combine(root, "a"));
            try
            {
                var fs = new ExtendedFileSystem(new ServiceRepository());
                Assert.True(fs.HasDefaultFileSystemOperations);
                var moved = new List<string>();
                fs.OnFileSystemItemMoved += (s, e) => moved.Add(e.Item2.Name);

                // The disk handler alone: a folder is moved on disk and the move is reported.
                fs.Directory.Move(Path.Combine(root, "a"), Path.Combine(root, "b"));
                Assert.True(Directory.Exists(Path.Combine(root, "b")));
                fs.Move((FileSystemInfoBase)fs.DirectoryInfo.New(Path.Combine(root, "b")), (FileSystemInfoBase)fs.DirectoryInfo.New(Path.Combine(root, "c")));
                Assert.Equal(new[] { "c" }, moved);

                // A handler of higher priority comes first: it takes the operations and the disk is left alone.
                var changed = 0;
                fs.OnFileSystemOperationsChanged += (s, e) => changed++;
                var handler = new Handler(AccessMode.Read);
                fs.RegisterService<IFileSystemOperations>(handler, ServicePriority.High);
                Assert.False(fs.HasDefaultFileSystemOperations);
                fs.Directory.Delete(Path.Combine(root, "c"), true);
                fs.DirectoryInfo.New(Path.Combine(root, "c")).Delete(true);
                Assert.Equal(new[] { "delete c", "delete c" }, handler.Calls);
                Assert.True(Directory.Exists(Path.Combine(root, "c")));

                // Every handler is asked for access: Read and the disk's Write give Read.
                var access = await fs.BeginAccessAsync(new BeginAccessArgs((FileSystemInfoBase)fs.DirectoryInfo.New(Path.Combine(root, "c")), AccessMode.Write));
                Assert.Equal(AccessMode.Read, access.AccessMode);

                fs.UnregisterService<IFileSystemOperations>(handler);
                Assert.True(fs.HasDefaultFileSystemOperations);
                Assert.Equal(2, changed);
                fs.Directory.Delete(Path.Combine(root, "c"), true);
                Assert.False(Directory.Exists(Path.Combine(root, "c")));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public async Task ACancelledAccessEndsAccessOnTheHandlersAndIsReported()
        {
            var fs = new ExtendedFileSystem(new ServiceRepository());
            var handler = new Handler(AccessMode.Write, cancel: true);
            fs.RegisterService<IFileSystemOperations>(handler, ServicePriority.High);
            BeginAccessEventArgs reported = null;
            fs.OnBeginAccess += (s, e) => reported = e;
            var path = (FileSystemInfoBase)fs.FileInfo.New(Path.Combine(Path.GetTempPath(), "p132-none.txt"));

            var result = await fs.BeginAccessAsync(new BeginAccessArgs(path, AccessMode.Write));

            Assert.True(result.IsCanceled);
            Assert.Null(result.AccessMode);
            Assert.Equal(new[] { "end p132-none.txt" }, handler.Calls);
            Assert.True(reported.Result.IsCanceled);
        }

        private sealed class Validator(Func<ItemValidationResult> validate) : IValidator
        {
            public bool CanValidate(ValidationSettings validationSettings) => true;

            public Task<ItemValidationResult> Validate(ValidationSettings validationSettings, CancellationToken cancellationToken)
                => Task.FromResult(validate());
        }

        private static Mock<IProjectItem> Item(string location, IValidator validator, bool ignored = false, params IProjectItem[] children)
        {
            var item = new Mock<IProjectItem>();
            item.As<IValidatableProjectItem>().Setup(i => i.IsIgnored).Returns(ignored);
            item.SetupGet(i => i.Location).Returns(location);
            item.SetupGet(i => i.Children).Returns(children);
            item.SetupProperty(i => i.IsValid, true);
            item.SetupProperty(i => i.ToolTip);
            item.Setup(i => i.GetValidator()).Returns(validator);
            return item;
        }

        private sealed class Host
        {
            public readonly Mock<IProjectService> ProjectService = new Mock<IProjectService>();
            public readonly Mock<IErrorsServicesRepository> ErrorsRepository = new Mock<IErrorsServicesRepository>();
            public readonly Mock<IProjectUIService> ProjectUi = new Mock<IProjectUIService>();
            public readonly List<string> Logged = new List<string>();
            public readonly ProjectValidationService Service;

            public Host(IProjectItem root)
            {
                var project = new Mock<IProject>();
                project.SetupGet(p => p.Directory).Returns("/project");
                project.SetupGet(p => p.Root).Returns(root);
                ProjectService.SetupGet(p => p.CurrentProject).Returns(project.Object);
                var logger = new Mock<IOutputLoggerService>();
                logger.Setup(l => l.Log(It.IsAny<LogEventArgs>())).Callback<LogEventArgs>(e => Logged.Add(e.Message));
                var dispatcher = new Mock<IDispatcherService>();
                dispatcher.Setup(d => d.InvokeAsync(It.IsAny<Func<Task>>())).Returns((Func<Task> f) => Task.FromResult(f()));
                ProjectUi.Setup(u => u.RefreshItemsAsync(It.IsAny<IEnumerable<IProjectItem>>())).Returns(Task.CompletedTask);
                ProjectUi.Setup(u => u.RefreshAsync()).Returns(Task.CompletedTask);
                var documents = new Mock<IDocumentService>();
                documents.Setup(d => d.SaveAll()).Returns(Task.CompletedTask);
                documents.Setup(d => d.SaveAsync(It.IsAny<IDocument>())).Returns(Task.CompletedTask);
                var errors = new Mock<IErrorsService>();
                errors.Setup(e => e.RemoveErrors(It.IsAny<string>())).Returns(Task.CompletedTask);
                ProjectValidator.Factory factory = (items, settings) => new ProjectValidator(items, settings, logger.Object,
                    ProjectService.Object, new NoOpLoadingFormService(), new EnumerableExtensions());
                Service = new ProjectValidationService(ProjectService.Object, new Mock<ITelemetryProviderExtended>().Object,
                    () => ProjectUi.Object, documents.Object, dispatcher.Object, () => ErrorsRepository.Object,
                    () => errors.Object, factory, new Mock<IPerformanceLog>().Object);
            }
        }

        [Fact]
        public async Task ProjectValidationValidatesTheTreeLogsErrorsAndMarksItems()
        {
            var bad = Item("/project/Bad.xaml", new Validator(() => new ItemValidationResult(false, "broken")
            {
                Errors = new System.Collections.Concurrent.ConcurrentBag<ErrorSource>(new[] { new ErrorSource("Compiler error", "/project/Bad.xaml") })
            }));
            var good = Item("/project/Good.xaml", new Validator(() => new ItemValidationResult(true)));
            var ignored = Item("/project/Ignored.xaml", new Validator(() => throw new InvalidOperationException("not validated")), ignored: true);
            var root = Item("/project", null, false, bad.Object, good.Object, ignored.Object);
            var host = new Host(root.Object);
            ValidationOperationResult completed = null;
            host.Service.ValidationCompleted += (s, r) => { completed = r; return Task.CompletedTask; };

            var (result, errorItems) = await host.Service.ValidateProjectAsync(new ValidationSettings
            {
                LogErrors = true, FocusErrors = FocusErrors.IfSucceeded, RefreshProjectItems = true
            });

            Assert.Equal(ValidationOperationStatus.Succeeded, result.ValidationOperationStatus);
            Assert.True(result.IsProjectValidated);
            Assert.Same(result, completed);
            Assert.Equal("Compiler error", result.Errors.Single().Description);
            Assert.Equal(new[] { bad.Object }, errorItems);
            Assert.False(bad.Object.IsValid);
            Assert.Equal("broken", bad.Object.ToolTip);
            Assert.True(good.Object.IsValid);
            Assert.Equal(new[] { "Bad.xaml: Compiler error" }, host.Logged);
            host.ErrorsRepository.Verify(r => r.FocusErrors(), Times.Once);
            host.ProjectUi.Verify(u => u.RefreshItemsAsync(It.Is<IEnumerable<IProjectItem>>(i => i.Single() == bad.Object)), Times.Once);
        }

        [Fact]
        public async Task ACancelledValidationIsReportedAndAFailedOneDoesNotFocusErrors()
        {
            var cancelled = Item("/project/A.xaml", new Validator(() => throw new OperationCanceledException()));
            var host = new Host(Item("/project", null, false, cancelled.Object).Object);
            var (result, _) = await host.Service.ValidateProjectAsync(new ValidationSettings { LogErrors = true, FocusErrors = FocusErrors.IfSucceeded });
            Assert.Equal(ValidationOperationStatus.Canceled, result.ValidationOperationStatus);

            var failing = Item("/project/B.xaml", new Validator(() => throw new InvalidOperationException()));
            host = new Host(Item("/project", null, false, failing.Object).Object);
            (result, _) = await host.Service.ValidateProjectAsync(new ValidationSettings { LogErrors = true, FocusErrors = FocusErrors.IfSucceeded });
            Assert.Equal(ValidationOperationStatus.Failed, result.ValidationOperationStatus);
            host.ErrorsRepository.Verify(r => r.FocusErrors(), Times.Never);
        }

        [Fact]
        public async Task ADocumentWithoutAValidatorIsValidAndNothingIsRaised()
        {
            var host = new Host(Item("/project", null).Object);
            var raised = false;
            host.Service.ValidationCompleted += (s, r) => { raised = true; return Task.CompletedTask; };
            var document = new Mock<IDocument>();

            Assert.Same(ValidationOperationResult.Valid, await host.Service.ValidateDocumentAsync(document.Object, new ValidationSettings()));
            Assert.False(raised);
        }
    }
}
