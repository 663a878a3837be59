using System;
using System.Collections.Generic;
using System.IO.Abstractions.TestingHelpers;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.Browser.ViewModels;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared;
using UiPath.Studio.SourceControl.Shared.Interfaces;
using UiPath.Studio.SourceControl.Shared.Services.UI;
using UiPath.Studio.SourceControl.Shared.ViewModels;
using Xunit;

namespace Enterprise.Tests.P245
{
    public class ProviderBaseTests
    {
        private sealed class Files : MockFileSystem, IExtendedFileSystem
        {
            public event System.EventHandler<UiPath.Studio.Contracts.Desktop.BeginAccessEventArgs> OnBeginAccess;
            public event System.EventHandler<System.IO.Abstractions.FileSystemInfoBase> OnEndAccess;
            public System.Threading.Tasks.Task<UiPath.Studio.Contracts.Desktop.IBeginAccessResult> BeginAccessAsync(UiPath.Studio.Contracts.Desktop.IBeginAccessArgs args) => System.Threading.Tasks.Task.FromResult<UiPath.Studio.Contracts.Desktop.IBeginAccessResult>(new UiPath.Studio.Contracts.Desktop.BeginAccessResult { AccessMode = args.DesiredAccess });
            public bool CanHandle(System.IO.Abstractions.FileSystemInfoBase path) => true;
            public System.Threading.Tasks.Task<bool> CanHandleAsync(System.IO.Abstractions.FileSystemInfoBase path) => System.Threading.Tasks.Task.FromResult(true);
            public void Delete(System.IO.Abstractions.FileSystemInfoBase item) => throw new System.NotSupportedException();
            public System.Threading.Tasks.Task DeleteAsync(System.IO.Abstractions.FileSystemInfoBase item) => throw new System.NotSupportedException();
            public System.Threading.Tasks.Task EndAccessAsync(UiPath.Studio.Contracts.Desktop.IEndAccessArgs args) => System.Threading.Tasks.Task.CompletedTask;
            public System.Collections.Generic.IEnumerable<UiPath.Studio.Contracts.Desktop.IIsEditingAllowedResult> IsEditingAllowed(System.IO.Abstractions.FileSystemInfoBase path) => new UiPath.Studio.Contracts.Desktop.IIsEditingAllowedResult[0];
            public void Move(System.IO.Abstractions.FileSystemInfoBase from, System.IO.Abstractions.FileSystemInfoBase to) => throw new System.NotSupportedException();
            public System.Threading.Tasks.Task MoveAsync(System.IO.Abstractions.FileSystemInfoBase from, System.IO.Abstractions.FileSystemInfoBase to) => throw new System.NotSupportedException();
            public void SendToTrash(System.IO.Abstractions.FileSystemInfoBase fileInfo) => throw new System.NotSupportedException();
            private readonly UiPath.Studio.Contracts.FileSystem.ServiceRepository _services = new UiPath.Studio.Contracts.FileSystem.ServiceRepository();
            public IEnumerable<T> EnumerateRegisteredServices<T>() where T : class => _services.EnumerateRegisteredServices<T>();
            public void RegisterService<T>(T service, ServicePriority priority = ServicePriority.Default) where T : class => _services.RegisterService(service, priority);
            public void UnregisterService<T>(T service) where T : class => _services.UnregisterService(service);
        }

        private sealed class AppInfo : IApplicationInfoService
        {
            public bool IsCommandLine { get; set; }
        }

        private sealed class SourceControl : BaseSourceControl
        {
            public SourceControl(IApplicationInfoService info) : base(new Busy(), new Files(), info)
            {
            }

            public List<string> Registrations { get; } = new List<string>();
            public override void RegisterServices() => Registrations.Add("register");
            public override void UnregisterServices() => Registrations.Add("unregister");
            public void Update(ProjectOperationEventArgs e, SourceControlOperationContext context = null) => OnProjectUpdated(e, context);
            public void Set() => OnWorkingFolderSet();
            public Task Close() => OnWorkingFolderClosed();
        }

        [Fact]
        public async Task An_update_is_raised_at_once_without_a_context_and_collected_into_one_with_it()
        {
            var sourceControl = new SourceControl(new AppInfo());
            var raised = new TaskCompletionSource<ProjectOperationEventArgs>();
            sourceControl.ProjectUpdated += (_, e) => raised.TrySetResult(e);
            var context = new SourceControlOperationContext();

            sourceControl.Update(new ProjectItemsEventArgs(new HashSet<string> { "a.xaml" }, OperationType.Commit), context);
            sourceControl.Update(new ProjectItemsEventArgs(new HashSet<string> { "b.xaml", "a.xaml" }, OperationType.Commit), context);
            var aggregated = context.AggregateUpdates();
            sourceControl.Update(aggregated);

            Assert.Same(aggregated, await raised.Task);
            Assert.Equal(new[] { "a.xaml", "b.xaml" }, aggregated.AffectedItems);
        }

        [Fact]
        public async Task Services_follow_the_working_folder_only_in_the_interactive_application()
        {
            var interactive = new SourceControl(new AppInfo());
            interactive.Set();
            await interactive.Close();
            var commandLine = new SourceControl(new AppInfo { IsCommandLine = true });
            commandLine.Set();
            await commandLine.Close();

            Assert.Equal(new[] { "register", "unregister" }, interactive.Registrations);
            Assert.Empty(commandLine.Registrations);
        }
    }

    public class DialogCheckInTests
    {
        private sealed class Result : ICheckInDialogResult
        {
            public IChange[] SelectedChanges { get; set; }
            public string CommitMessage { get; set; }
            public bool? DialogResult { get; set; }
        }

        private sealed class Dialogs : ISourceControlDialogService
        {
            public Result Answer { get; set; }
            public ICheckInDialogArgs Shown { get; private set; }

            public ICheckInDialogResult ShowCheckInDialog(ICheckInDialogArgs args)
            {
                Shown = args;
                return Answer;
            }

            public IUriCheckoutDialogResult ShowUriCheckoutDialog(UriCheckOutDialogViewModel vm) => throw new NotSupportedException();
            public void ShowHistoryDialog(HistoryDialogViewModel vm) => throw new NotSupportedException();
            public IChangesSelectionDialogResult ShowUndoDialog(IUndoDialogArgs args) => throw new NotSupportedException();
            public IRepoBrowserResult ShowRepoBrowser(BrowserViewModel browserViewModel, string title) => throw new NotSupportedException();
            public ICredentialsDialogResult ShowCredentialsDialog(ICredentialsDialogOptions options = null) => throw new NotSupportedException();
        }

        private readonly Dialogs _dialogs = new Dialogs();
        private readonly IChange[] _changes = { new Change("/repo/Main.xaml") };

        [Fact]
        public void The_dialog_shows_the_changes_with_the_given_message_and_its_choice_is_checked_in()
        {
            _dialogs.Answer = new Result { DialogResult = true, SelectedChanges = _changes, CommitMessage = "Edited" };

            var args = new DialogCheckInArgsFactory(_dialogs, null).Create(_changes, new CheckInCommandArgs { CommitMessage = "Draft", Title = "Publish" });

            Assert.Same(_dialogs.Answer, args);
            Assert.Equal(("Draft", "Publish"), (_dialogs.Shown.CommitMessage, _dialogs.Shown.Title));
            Assert.Equal(_changes, _dialogs.Shown.Changes);
        }

        [Fact]
        public void A_cancelled_dialog_gives_nothing_or_the_cancel_error_when_asked()
        {
            var factory = new DialogCheckInArgsFactory(_dialogs, null);
            _dialogs.Answer = new Result { DialogResult = false };
            Assert.Null(factory.Create(_changes));
            Assert.Throws<OperationCanceledException>(() => factory.Create(_changes, new CheckInCommandArgs { ThrowOnCancel = true }));

            _dialogs.Answer = new Result { DialogResult = null };
            Assert.Throws<OperationCanceledException>(() => factory.Create(_changes, new CheckInCommandArgs { ThrowOnCancel = true }));
        }

        [Fact]
        public void Without_changes_the_dialog_is_not_shown_and_the_no_changes_error_comes_when_asked()
        {
            Assert.Throws<NoChangesException>(() => new DialogCheckInArgsFactory(_dialogs, null).Create(new IChange[0], new CheckInCommandArgs { ThrowOnNoChanges = true }));
            Assert.Null(_dialogs.Shown);
        }
    }
}
