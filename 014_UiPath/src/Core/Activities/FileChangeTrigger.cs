using System.Activities;
using System.ComponentModel;
using System.IO;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// A trigger of the event monitor: fires when a file of the folder that matches the file name (a filter such as
    /// *.txt) changes in one of the chosen ways.
    /// </summary>
    public class FileChangeTrigger : TriggerActivity
    {
        FileSystemWatcher _watcher;

        [RequiredArgument]
        [Category("File")]
        public InArgument<string> Path { get; set; }

        [Category("File")]
        public InArgument<string> FileName { get; set; }

        [Category("Event")]
        public WatcherChangeTypes ChangeType { get; set; } = WatcherChangeTypes.All;

        [Category("Options")]
        public NotifyFilters NotifyFilters { get; set; } = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite;

        [Category("Options")]
        public bool IncludeSubdirectories { get; set; }

        protected override void StartMonitor(NativeActivityContext context)
        {
            var filter = FileName.Get(context);
            _watcher = new FileSystemWatcher(Path.Get(context), string.IsNullOrEmpty(filter) ? "*" : filter)
            {
                NotifyFilter = NotifyFilters,
                IncludeSubdirectories = IncludeSubdirectories
            };
            if (ChangeType.HasFlag(WatcherChangeTypes.Created)) _watcher.Created += OnChanged;
            if (ChangeType.HasFlag(WatcherChangeTypes.Deleted)) _watcher.Deleted += OnChanged;
            if (ChangeType.HasFlag(WatcherChangeTypes.Changed)) _watcher.Changed += OnChanged;
            if (ChangeType.HasFlag(WatcherChangeTypes.Renamed)) _watcher.Renamed += OnChanged;
            _watcher.EnableRaisingEvents = true;
        }

        protected override void StopMonitor(ActivityContext context)
        {
            _watcher?.Dispose();
            _watcher = null;
        }

        void OnChanged(object sender, FileSystemEventArgs e)
        {
            Event_Trigger(sender, e);
        }
    }
}
