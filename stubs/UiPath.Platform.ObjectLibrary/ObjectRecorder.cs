// Stand-in for the platform's UI object recorder contracts: a recorder that an activities package
// hands in (through its factory) captures screens and elements, and loads and saves them in the
// object library. Only the contracts the object browser's selection wizard calls; no recorder
// is rebuilt here (none is handed in unless a package or a test gives one).
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Platform.ObjectLibrary;

namespace UiPath.Platform.ObjectRecorder
{
    /// <summary>A screen or element that the recorder captured.</summary>
    public interface IRecorderObject
    {
        string Id { get; }
        string Name { get; }
        string Type { get; }
    }

    public interface IObjectRecorderFactory
    {
        IObjectRecorder Create(ObjectRecorderCreateOptions options);
    }

    public class ObjectRecorderCreateOptions
    {
        public IntPtr MainWindowHandle { get; set; }
        public IntPtr RecorderWindowHandle { get; set; }
    }

    public class ObjectRecorderStartOptions
    {
        /// <summary>The screen to record elements into; null to capture a screen first.</summary>
        public IRecorderObject Application { get; set; }
        public bool ChangeApplication { get; set; }
        public bool ConfirmEveryStep { get; set; }
    }

    /// <summary>The recorder's view of the captured object's details.</summary>
    public interface IObjectDetailsViewModel
    {
        IRecorderObject RecorderObject { get; set; }
        bool EnableAutoApplyChanges { get; set; }
        /// <summary>The view that shows the details.</summary>
        object Control { get; }
    }

    public class ObjectSelectedEventArgs : EventArgs
    {
        public IRecorderObject RecordedObject { get; set; }
    }

    public class ObjectRecordedEventArgs : EventArgs
    {
        public IRecorderObject RecordedObject { get; set; }
    }

    public class ObjectDeletedEventArgs : EventArgs
    {
        public IRecorderObject RecordedObject { get; set; }
    }

    public interface IObjectRecorder
    {
        event EventHandler<ObjectSelectedEventArgs> ObjectSelected;
        event EventHandler<ObjectRecordedEventArgs> ObjectRecorded;
        event EventHandler<ObjectDeletedEventArgs> ObjectDeleted;
        event EventHandler Stopped;
        event EventHandler Closing;

        Task StartAsync(ObjectRecorderStartOptions options, CancellationToken ct);
        Task StopAsync();
        Task PauseAsync(TimeSpan duration);
        Task ConfirmAsync();
        Task ClearAsync(bool clearApplication);
        Task EditAsync(IRecorderObject obj, CancellationToken ct);
        void UpdateOptions(ObjectRecorderStartOptions options);
        IObjectDetailsViewModel GetObjectDetailsViewModel();
        Task SaveToLibrary(LibraryObject libraryObject, IRecorderObject obj, ObjectRepository repository, CancellationToken ct);
        Task<IRecorderObject> LoadFromLibrary(LibraryObject libraryObject, ObjectRepository repository, CancellationToken ct);
    }
}
