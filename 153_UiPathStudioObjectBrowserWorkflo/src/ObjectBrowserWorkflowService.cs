using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.IO.Abstractions;
using System.Reflection;
using System.Windows;
using System.Xaml;
using UiPath.Platform.ObjectLibrary;
using UiPath.Studio.Contracts.Application;
using UiPath.Studio.ObjectBrowser.ActivitiesApi;
using UiPath.Studio.ObjectBrowser.Interfaces;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.Platform.Interfaces;
using UiPath.Studio.ObjectBrowser.ProjectReferences.Services.Interfaces;
using UiPath.Studio.ObjectBrowser.SelectionWizard.Services;
using UiPath.Studio.ObjectBrowser.Services;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.ObjectBrowser.Workflow.Services;

/// <summary>
/// The object browser in the workflow domain (part 167's service registry creates it by name): the libraries'
/// objects through the repository core, the selection wizards through the selection service, and the shell's
/// sources and dialogs through the shell service that connects itself.
/// </summary>
public sealed class ObjectBrowserWorkflowService : MarshalByRefServiceBase, IObjectBrowserWorkflowService, IObjectBrowserCrossDomain,
    IRepoProvider, IDuplexService<IObjectBrowserShellService>
{
    private const string SelectionNameContent = "ObjectSelectionName";
    private readonly ObjectBrowserRepositoryCore _core;
    private readonly Func<IPlatformFileSystem> _platformFileSystem;
    private readonly Func<IObjectSelectionService> _selectionService;
    private readonly Dictionary<string, LibrarySourceModel> _sources = new();
    private IObjectBrowserShellService _shell;

    public ObjectBrowserWorkflowService(IFileSystem fileSystem, Func<ISettingsServiceWrapper> settingsServiceWrapper, Func<IPlatformFileSystem> platformFileSystemFactory,
        Func<ICrossDomainWindowUtils> crossDomainWindowUtilsFactory, Func<IDesignerMonitorDispatcher> designerMonitorDispatcherFactory, Func<IObjectSelectionService> objectSelectionServiceFactory)
    {
        _platformFileSystem = platformFileSystemFactory;
        _selectionService = objectSelectionServiceFactory;
        _core = new ObjectBrowserRepositoryCore(fileSystem)
        {
            GetAvailableSources = () => _shell?.GetLibrarySources() ?? Array.Empty<LibrarySourceModel>()
        };
        _core.Reset();
    }

    public Func<bool> GetIsSupported { get => _core.GetIsSupported; set => _core.GetIsSupported = value; }

    public void Connect(IObjectBrowserShellService callback) => _shell = callback;

    private static AppDomainAwaitable<T> Awaitable<T>(Func<CancellationToken, Task<T>> task) => new(task);

    /// <summary>The synchronous forms run the work off the caller's thread, whose dispatcher the work's awaits would wait for.</summary>
    private static T Sync<T>(Func<Task<T>> task) => Task.Run(task).GetAwaiter().GetResult();

    private async Task<ObjectRepository> Repo(LibrarySourceModel source, CancellationToken ct)
    {
        if (source?.Id != null)
            lock (_sources) _sources[source.Id] = source;
        return await _core.GetRepo(source, true, ct);
    }

    public ObjectRepository GetRepo(LibrarySourceModel source, bool createIfNotExists) =>
        Sync(() => _core.GetRepo(source, createIfNotExists));

    // The library's objects

    public Task<ObjectModel[]> GetObjectsAsync(LibrarySourceModel source, ObjectModel parent, CancellationToken ct, bool createIfNotExists = false) =>
        _core.GetObjectsAsync(source, parent, ct, createIfNotExists);

    public Task<ObjectModel[]> GetObjectsRecursiveAsync(LibrarySourceModel source, ObjectModel parent, CancellationToken ct, bool createIfNotExists = false) =>
        _core.GetObjectsRecursiveAsync(source, parent, ct, createIfNotExists);

    public Task<ObjectModel[]> GetObjectsMetadataRecursiveAsync(LibrarySourceModel source, ObjectModel parent, CancellationToken ct, bool createIfNotExists = false) =>
        _core.GetObjectsMetadataRecursiveAsync(source, parent, ct, createIfNotExists);

    public ObjectModel[] GetObjects(LibrarySourceModel source, ObjectModel parent) =>
        Sync(() => _core.GetObjectsAsync(source, parent, CancellationToken.None, true));

    public AppDomainAwaitable<ObjectModel[]> GetObjectsAsync(LibrarySourceModel source, ObjectModel parent) =>
        Awaitable(ct => _core.GetObjectsAsync(source, parent, ct, true));

    public AppDomainAwaitable<ObjectModel[]> GetObjectsRecursiveAsync(LibrarySourceModel source, ObjectModel parent) =>
        Awaitable(ct => _core.GetObjectsRecursiveAsync(source, parent, ct, true));

    public AppDomainAwaitable<ObjectModel> Get(LibrarySourceModel source, string reference) =>
        Awaitable(async ct => { await Repo(source, ct); return await _core.GetAsync(source, reference, ct); });

    public AppDomainAwaitable<ObjectModel> GetParent(LibrarySourceModel source, string reference) =>
        Awaitable(async ct => { await Repo(source, ct); return await _core.GetParentAsync(source, reference, ct); });

    public AppDomainAwaitable<ObjectModel> Save(LibrarySourceModel source, ObjectModel model) =>
        Awaitable(ct => _core.SaveAsync(source, model, ct));

    public AppDomainAwaitable<ObjectModel> CopyObject(LibrarySourceModel source, LibrarySourceModel destination, string sourceRef, ObjectModel destinationData, bool copyChilds) =>
        Awaitable(ct => _core.CopyObjectAsync(source, destination, sourceRef, destinationData, copyChilds, ct));

    /// <summary>The object's folder goes through the platform's file system when that is enabled.</summary>
    public AppDomainAwaitable<bool> Delete(LibrarySourceModel source, string reference) =>
        Awaitable(async ct =>
        {
            var repo = await Repo(source, ct);
            if (await repo.Get(reference, ct) is null) return false;
            var platform = _platformFileSystem?.Invoke();
            if (platform?.IsEnabled != true) return await repo.Delete(reference, ct);
            await platform.DeleteDirectoryAsync(repo.GetPath(reference));
            return true;
        });

    public string NameExists(LibrarySourceModel source, string name, string parentRef) =>
        Sync(() => NameExistsInternal(source, name, parentRef, CancellationToken.None));

    public AppDomainAwaitable<string> NameExistsAsync(LibrarySourceModel source, string name, string parentRef) =>
        Awaitable(ct => NameExistsInternal(source, name, parentRef, ct));

    private async Task<string> NameExistsInternal(LibrarySourceModel source, string name, string parentRef, CancellationToken ct) =>
        await (await Repo(source, ct)).NameExists(name, parentRef, ct);

    /// <summary>Whether an object of that reference is in one of the libraries this domain has opened.</summary>
    public bool HasObject(string reference)
    {
        LibrarySourceModel[] sources;
        lock (_sources) sources = _sources.Values.ToArray();
        return sources.Any(s => Sync(() => GetRepo(s, true).Get(reference, CancellationToken.None)) != null);
    }

    /// <summary>A reference names one object in one place here: its aliases are itself (the existing ones when asked).</summary>
    public AppDomainAwaitable<IReadOnlyCollection<string>> GetReferenceAliasesCrossDomain(string[] references, bool checkExists) =>
        Awaitable<IReadOnlyCollection<string>>(ct => Task.FromResult<IReadOnlyCollection<string>>(
            (references ?? Array.Empty<string>()).Where(r => r != null && (!checkExists || HasObject(r))).Distinct().ToArray()));

    public AppDomainAwaitable<string> GetObjectPath(LibrarySourceModel source, ObjectModel model) =>
        Awaitable(async ct => (await Repo(source, ct)).GetPath(model?.Reference));

    /// <summary>The folders of the object and of its ancestors, the object's first.</summary>
    public AppDomainAwaitable<string[]> GetObjectPaths(LibrarySourceModel source, ObjectModel model) =>
        Awaitable(async ct =>
        {
            var repo = await Repo(source, ct);
            var paths = new List<string>();
            for (var obj = await repo.Get(model?.Reference, ct); obj != null; obj = await repo.GetParent(obj.Reference, ct))
                paths.Add(repo.GetPath(obj.Reference));
            return paths.ToArray();
        });

    // Contents

    public ContentModel[] GetContent(LibrarySourceModel source, string reference) =>
        Sync(() => GetContentInternal(source, reference, CancellationToken.None));

    public AppDomainAwaitable<ContentModel[]> GetContentAsync(LibrarySourceModel source, string reference) =>
        Awaitable(ct => GetContentInternal(source, reference, ct));

    /// <summary>The object's contents but the selection name that an application keeps beside them.</summary>
    private async Task<ContentModel[]> GetContentInternal(LibrarySourceModel source, string reference, CancellationToken ct) =>
        (await (await Repo(source, ct)).GetContentNames(reference, ct)).Where(n => n != SelectionNameContent).Select(n => new ContentModel(n)).ToArray();

    public AppDomainAwaitable<string> GetContentData(LibrarySourceModel source, ObjectModel model, string contentName) =>
        Awaitable(async ct => await (await Repo(source, ct)).GetContent(model?.Reference, contentName, ct));

    public ContentModel GetContent(string contentName) => contentName == null ? null : new ContentModel(contentName);

    /// <summary>No activity package registers content kinds here, so none has an icon, an editor or an image.</summary>
    public byte[] GetContentIcon(string contentName) => null;

    public AppDomainAwaitable<bool?> ShowContentEditor(string sourceId, string objectReference, string contentName, IntPtr owner) =>
        Awaitable(ct => Task.FromResult<bool?>(null));

    public AppDomainAwaitable<string[]> GetImages(LibrarySourceModel source, string parentRef, string content) =>
        Awaitable(ct => Task.FromResult(Array.Empty<string>()));

    public AppDomainAwaitable<byte[]> GetImage(LibrarySourceModel source, string imageRef) =>
        Awaitable(ct => Task.FromResult<byte[]>(null));

    public bool HasHighlight(LibrarySourceModel source, ObjectModel obj) => false;

    public AppDomainAwaitable<bool> ShowHighlight(LibrarySourceModel source, ObjectModel obj) => Awaitable(ct => Task.FromResult(false));

    public TaxonomyObjectType[] GetTaxonomyTypes() =>
        _core.TaxonomyService.GetTypes().Select(t => new TaxonomyObjectType { Type = t, DisplayName = t }).ToArray();

    /// <summary>A container is valid when the source holds something under it.</summary>
    public ParentValidationResult ValidateParent(string childContentName, LibrarySourceModel source, ObjectModel parent) =>
        new() { IsValid = GetObjects(source, parent).Any() };

    // Object selections (registered by activity packages)

    public ObjectSelection[] GetAvailableObjectSelections() => _selectionService().GetAvailableObjectSelections();

    public ObjectSelection GetContentSelection(string contentName) =>
        GetAvailableObjectSelections().FirstOrDefault(s => s.SelectionName == contentName);

    public bool HasObjectSelection(LibrarySourceModel source, ObjectModel obj) => _selectionService().HasObjectSelection(obj);

    public bool HasRecordSelection(LibrarySourceModel source, ObjectModel obj) => _selectionService().HasRecordSelection(obj);

    public bool SupportsObjectRecorder() => GetAvailableObjectSelections().Any(s => s.HasRecorder);

    public AppDomainAwaitable<bool?> ShowObjectSelection(LibrarySourceModel source, ObjectModel obj) =>
        Awaitable(ct => _selectionService().ShowObjectSelection(source, obj));

    public AppDomainAwaitable<bool?> ShowObjectRecorder(LibrarySourceModel source, ObjectModel obj, string selectionName) =>
        Awaitable(async ct =>
        {
            await Repo(source, ct);
            return await _selectionService().ShowRecorder(source, obj, selectionName, new SelectionWizard(), this);
        });

    // The state of the domain

    public bool IsSupported() => _core.GetIsSupported();

    public bool HasActivitySupport() => _core.HasActivitySupport();

    public void Reset() => _core.Reset();

    public void InvalidateCache() => _core.Reset();

    public LibrarySourceModel GetLocalSource() => _shell?.GetLocalSource();

    public void OnContentChanged(params string[] sources) => _shell?.OnContentChanged(sources);

    public void FocusObject(string sourceId, string objectReference) => _shell?.FocusObject(sourceId, objectReference);

    /// <summary>The designer's drag events are raised by WPF in this domain; nothing more is kept for them.</summary>
    public void TriggerBeginObjectDrag(string type, string[] content)
    {
    }

    public void TriggerEndObjectDrag()
    {
    }

    public async Task<bool?> ShowSaveChangesConfirmation(IntPtr owner)
    {
        using var awaitable = _shell.ShowSaveChangesConfirmationCrossDomain(owner);
        using var task = awaitable.AsAwaitable();
        return await task;
    }

    public async Task<bool?> ShowDiscardChangesConfirmation(IntPtr owner)
    {
        using var awaitable = _shell.ShowDiscardChangesConfirmationCrossDomain(owner);
        using var task = awaitable.AsAwaitable();
        return await task;
    }

    // Activities that refer to library objects

    private static IEnumerable<PropertyInfo> ReferenceProperties(Type type) =>
        type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && typeof(IObjectReference).IsAssignableFrom(p.PropertyType));

    /// <summary>The library objects that the activity's reference properties name (those with a reference).</summary>
    private static IEnumerable<IObjectReference> ReferencesOf(Activity activity) =>
        ReferenceProperties(activity.GetType()).Select(p => p.GetValue(activity)).OfType<IObjectReference>().Where(r => !string.IsNullOrEmpty(r.Reference));

    private static Activity ActivityOf(DependencyObject designer) => (designer as WorkflowViewElement)?.ModelItem?.GetCurrentValue() as Activity;

    public bool IsObjectReferencesDesigner(DependencyObject designer) =>
        ActivityOf(designer) is { } activity && ReferenceProperties(activity.GetType()).Any();

    public bool HasObjectReferences(Activity activity) => GetObjectReferences(activity).Length > 0;

    public string[] GetObjectReferences(Activity activity) =>
        activity == null
            ? Array.Empty<string>()
            : ReferencesOf(activity).Select(r => r.Reference).Distinct().ToArray();

    private static IEnumerable<ModelItem> TargetsOf(DependencyObject designer) =>
        (designer as WorkflowViewElement)?.ModelItem is ModelItem item
            ? ReferenceProperties(item.ItemType).Select(p => item.Properties.Find(p.Name)?.Value).Where(t => t?.GetCurrentValue() is IObjectReference).ToList()
            : Enumerable.Empty<ModelItem>();

    /// <summary>
    /// Each target of the activity becomes an object of the local library: the shell's add dialog names it (or picks the
    /// object it overrides), the object keeps the target as the activity holds it (its XAML) under the target's content
    /// kind, and the target refers to the object from then on.
    /// </summary>
    public async Task AddToLibrary(DependencyObject designer)
    {
        var source = _shell?.GetLocalSource();
        var activity = ActivityOf(designer);
        foreach (var target in source == null ? Enumerable.Empty<ModelItem>() : TargetsOf(designer))
        {
            var reference = (IObjectReference)target.GetCurrentValue();
            var contentName = reference.GetSerializationInfo()?.DataContentName;
            var criteria = new ObjectCreateCriteria { Type = "Element", Name = activity?.DisplayName, Content = contentName == null ? Array.Empty<string>() : new[] { contentName } };
            using var awaitable = _shell.ShowObjectCreateWindowCrossDomain(criteria, source);
            using var dialog = awaitable.AsAwaitable();
            if (await dialog is not ObjectCreateCriteria created)
                return;

            var saved = await _core.SaveAsync(source, new ObjectModel(created.ObjectRef, created.Name, created.Type, created.Description, created.ParentRef, null)
                { TaxonomyType = created.TaxonomyType }, CancellationToken.None);
            var data = XamlServices.Save(reference);
            if (contentName != null)
                await (await Repo(source, CancellationToken.None)).AddContent(saved.Reference, contentName, data, CancellationToken.None);
            target.Properties.Find(nameof(IObjectReference.Reference))?.SetValue(saved.Reference);
            UiPath.Platform.ObjectLibrary.ObjectLibrary.Add(saved.Reference, data);
            _shell.OnContentChanged(source.Id);
        }
    }

    /// <summary>The activity's targets stop referring to library objects; they keep what they hold.</summary>
    public Task UnlinkFromLibrary(DependencyObject designer)
    {
        foreach (var target in TargetsOf(designer))
            target.Properties.Find(nameof(IObjectReference.Reference))?.SetValue(null);
        return Task.CompletedTask;
    }

    /// <summary>Loads again, from the library that holds each object the activity refers to, the content it is kept as.</summary>
    public async Task RefreshLibraryContent(DependencyObject designer)
    {
        var activity = ActivityOf(designer);
        if (activity == null) return;
        LibrarySourceModel[] sources;
        lock (_sources) sources = _sources.Values.Concat(_shell?.GetLibrarySources() ?? Array.Empty<LibrarySourceModel>()).ToArray();
        foreach (var reference in ReferencesOf(activity))
        {
            foreach (var source in sources)
            {
                var repo = await Repo(source, CancellationToken.None);
                if (await repo.Get(reference.Reference, CancellationToken.None) == null) continue;
                var data = await repo.GetContent(reference.Reference, reference.GetSerializationInfo()?.DataContentName, CancellationToken.None);
                if (data != null) UiPath.Platform.ObjectLibrary.ObjectLibrary.Add(reference.Reference, data);
                break;
            }
        }
    }
}
