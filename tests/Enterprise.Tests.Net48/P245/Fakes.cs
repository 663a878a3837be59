using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Logs;
using UiPath.Studio.SourceControl.Contracts;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace Enterprise.Tests.P245
{
    internal sealed class Change : IChange
    {
        public Change(string path, Status status = Status.Edited, string originalPath = null)
        {
            LocalItemPath = path;
            Status = status;
            OriginalItemPath = originalPath;
        }

        public string Description => Status.ToString();
        public string LocalItemPath { get; }
        public string OriginalItemPath { get; }
        public Status Status { get; }
    }

    /// <summary>A provider over a list of changes and the paths it knows; it records what it is asked to do.</summary>
    internal class Provider : ISourceControlProvider
    {
        public List<IChange> Changes { get; } = new List<IChange>();
        public HashSet<string> Known { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        public List<string> Calls { get; } = new List<string>();
        public (IChange[] Changes, string Message)? CheckedIn { get; private set; }
        public Exception CheckInFailure { get; set; }
        public string ConfiguredFolder { get; set; }

        public event EventHandler<ProjectOperationEventArgs> ProjectUpdated { add { } remove { } }
        public event EventHandler WorkingFolderSet { add { } remove { } }
        public event AsyncEventHandler<EventArgs> WorkingFolderClosed { add { } remove { } }

        public string DisplayName => "Fake";
        public string IconKey => null;
        public string WorkingFolder { get; private set; }
        public bool IsBusy => false;
        public bool IsRepositoryRoot => true;

        public Task<string> GetConnectionDetails() => Task.FromResult(string.Empty);
        public bool ContainsItem(string path) => Known.Contains(path);
        public Task<bool> ContainsItemAsync(string path) => Task.FromResult(ContainsItem(path));
        public Status? GetItemStatus(string path, bool refreshCache = false) => Known.Contains(path) ? Status.Unmodified : (Status?)null;
        public Task<Status?> GetItemStatusAsync(string path, bool refreshCache = false) => Task.FromResult(GetItemStatus(path, refreshCache));
        public Task<IEnumerable<IChange>> GetChangesAsync() => Task.FromResult<IEnumerable<IChange>>(Changes.ToList());

        public Task CheckInAsync(IEnumerable<IChange> changedItems, string commitMessage)
        {
            if (CheckInFailure != null)
            {
                throw CheckInFailure;
            }

            CheckedIn = (changedItems.ToArray(), commitMessage);
            return Task.CompletedTask;
        }

        public Task UndoChangesAsync(IEnumerable<IChange> changedItems) => Task.CompletedTask;
        public Task Disconnect() => Task.CompletedTask;
        public Task GetLatestAsync(string path) => Task.CompletedTask;
        public T GetService<T>() where T : class => null;

        public Task SetWorkingFolder(string projectPath)
        {
            WorkingFolder = projectPath;
            Calls.Add("open " + projectPath);
            return Task.CompletedTask;
        }

        public Task CloseWorkingFolder()
        {
            Calls.Add("close");
            return Task.CompletedTask;
        }

        public bool IsConfigured(string path) => string.Equals(path, ConfiguredFolder, StringComparison.OrdinalIgnoreCase);
        public bool IsInitialized() => WorkingFolder != null;
    }

    internal sealed class CommandFactory : ICommandFactory
    {
        public Command CreateCommand(Action execute, Func<bool> canExecute = null) => new Command(execute, canExecute);
        public Command<T> CreateCommand<T>(Action<T> execute, Func<T, bool> canExecute = null) => new Command<T>(execute, canExecute);
        public TaskCommand CreateTaskCommand(Func<Task> execute, Func<bool> canExecute = null) => new TaskCommand(execute, canExecute);
        public TaskCommand<T> CreateTaskCommand<T>(Func<T, Task> execute, Func<T, bool> canExecute = null) => new TaskCommand<T>(execute, canExecute);
    }

    internal sealed class Busy : IBusyService
    {
        public List<string> Messages { get; } = new List<string>();

        public bool IsBusy => false;

        public IDisposable Begin(string message)
        {
            Messages.Add(message);
            return new System.IO.MemoryStream();
        }
    }

    internal sealed class Output : IOutputLoggerService
    {
        public List<string> Lines { get; } = new List<string>();
        public event EventHandler<LogEventArgs> LogRaised { add { } remove { } }
        public event EventHandler<EventArgs> ClearRaised { add { } remove { } }
        public void Log(LogEventArgs logEventArgs) => Lines.Add(logEventArgs.Message);
        public void Clear() => Lines.Clear();
    }
}
