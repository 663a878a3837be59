/*
 * Serves object-library reads, saves and copies over a per-source map of object repositories,
 * built lazily from GetAvailableSources the first time it is used after Reset. Each repository
 * made by CreateRepo starts a background enumeration, and the listing calls await these tasks
 * first. Read paths map each LibraryObject to an ObjectModel, registering its taxonomy type, and
 * resolve a selection name by walking up parents to the nearest "App" object's stored content.
 * Until Reset has run, GetRepo returns null and every lookup misses. File system source behaviour
 * is applied only when GetIsSupported returns true.
 */
using System.IO.Abstractions;
using System.Runtime.CompilerServices;
using UiPath.Platform;
using UiPath.Platform.ObjectLibrary;
using UiPath.Platform.ObjectLibrary.FileSystem.Index;
using UiPath.Studio.ObjectBrowser.Interfaces;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.Plugin.Workflow.Contracts.ObjectBrowser.Models;

namespace UiPath.Studio.ObjectBrowser.Workflow.Services;

public sealed class ObjectBrowserRepositoryCore : IObjectBrowserRepositoryReader
{
    private readonly IFileSystem _fileSystem;
    /// <summary>
    /// Holds one enumeration task for each repository built by the file system path of CreateRepo;
    /// Reset empties it.
    /// </summary>
    private readonly List<Task> _repoInitTasks = new();
    /// <summary>
    /// The feature check runs at most once, on the first HasActivitySupport call, and the callback
    /// fires then.
    /// </summary>
    private readonly Lazy<bool> _hasActivitySupport;
    private readonly ITaxonomyService _taxonomyService;
    /// <summary>
    /// Null until Reset; all callers share the one lazy task, so the dictionary is built once per
    /// Reset.
    /// </summary>
    private Lazy<Task<Dictionary<string, ObjectRepository>>> _reposBySource;
    /// <summary>
    /// Its result is used only if it is a FileSystemSource; otherwise CreateRepo builds one over
    /// the injected file system.
    /// </summary>
    internal Func<object> CreateFileSystemSource { get; set; } = () => null;

    internal Func<IReadOnlyCollection<LibrarySourceModel>> GetAvailableSources { get; set; } = () => Array.Empty<LibrarySourceModel>() ;

    public Func<bool> GetIsSupported { get; set; } = () => true;

    public ObjectBrowserRepositoryCore(IFileSystem fileSystem)
    {
        _hasActivitySupport = new Lazy<bool>(HasActivitySupportInternal);
        _fileSystem = fileSystem;
        _taxonomyService = new TaxonomyService();
    }

    public ITaxonomyService TaxonomyService => _taxonomyService;

    internal Action ActivitySupportInitializedCallback { get; set; }

    /// <summary>
    /// When set, it replaces the whole creation path: no behaviour is applied and no initialization
    /// task is recorded.
    /// </summary>
    internal Func<LibrarySourceModel, ObjectRepository> OnCreateRepo { get; set; }

    public async Task<ObjectModel> CopyObjectAsync(LibrarySourceModel source, LibrarySourceModel destination, string sourceRef, ObjectModel destinationData,
        bool copyChilds, CancellationToken ct)
    {
        var copyService = new ObjectCopyService(source, destination);
        // The copy service resolves both ends through GetRepo with creation enabled, so a source
        // missing from the map is created and added.
        await copyService.Initialize(async (p, _) => await GetRepo(p, true));

        // The destination data is copied onto a fresh LibraryObject; if destinationData is null,
        // that object goes in unchanged.
        var copy = await copyService.Copy(sourceRef, Map(new LibraryObject(), destinationData), ct, copyChilds);
        return Map(copy);
    }

    public async Task<ObjectRepository> CreateRepo(LibrarySourceModel source, CancellationToken ct)
    {
        if (OnCreateRepo != null)
        {
            return OnCreateRepo.Invoke(source);
        }

        var fsSource = CreateFileSystemSource() as FileSystemSource ?? new FileSystemSource(_fileSystem);

        SetBehaviour(source, fsSource);

        fsSource.FolderPath = source.FolderPath;

        var repo = fsSource.CreateRepository();
        // LongRunning gives the enumeration its own thread, and Unwrap makes the recorded task
        // finish when Enumerate finishes rather than when it starts.
        _repoInitTasks.Add(Task.Factory.StartNew(() => InitializeRepo(repo, ct), TaskCreationOptions.LongRunning).Unwrap());
        return repo;
    }

    public async Task<ObjectModel> GetAsync(LibrarySourceModel source, string reference, CancellationToken ct)
    {
        var repo = await GetRepo(source, false, ct);
        var obj = await repo.Get(reference, ct);

        if (obj == null)
            return null;

        var model = Map(obj);
        model.SelectionName = await GetSelectionName(repo, obj, ct);

        return model;
    }

    public async Task<ObjectModel[]> GetObjectsAsync(LibrarySourceModel source, ObjectModel parent, CancellationToken ct, bool createIfNotExists = false)
    {
        // Waiting on every pending enumeration first means the listing reads fully enumerated
        // repositories.
        await WaitForRepoInitializations();
        var repo = await GetRepo(source, createIfNotExists);
        return await GetObjectsInternal(parent, repo, ct);
    }

    private async Task WaitForRepoInitializations()
    {
        await Task.WhenAll(_repoInitTasks);
    }

    public async Task<ObjectModel> GetParentAsync(LibrarySourceModel source, string reference, CancellationToken ct)
    {
        var parent = await (await GetRepo(source, false, ct)).GetParent(reference, ct);
        return Map(parent);
    }

    public async Task<ObjectRepository> GetRepo(LibrarySourceModel source, bool createIfNotExists = false, CancellationToken ct = default)
    {
        if (_reposBySource == null) return null;
        if (source == null) return null;

        // The first access runs BuildObjectRepos, which calls CreateRepo for each available
        // source.
        var repo = (await _reposBySource.Value).GetValueOrDefault(source.Id);

        if (repo == null && createIfNotExists)
        {
            // The new repository is keyed by source.Id, so later lookups for that id reuse it.
            repo = await CreateRepo(source, ct);
            (await _reposBySource.Value).Add(source.Id, repo);
        }

        return repo;
    }

    private static Task InitializeRepo(ObjectRepository repo, CancellationToken ct)
    {
        return repo.Enumerate(ct);
    }

    public string GetUri(LibrarySourceModel source)
    {
        // This source is built only to compute a URI, so it is not given the injected file system.
        var fsSource = new FileSystemSource
        {
            FolderPath = source.FolderPath
        };
        
        SetBehaviour(source, fsSource);
        return fsSource.ToUri();
    }

    public bool HasActivitySupport() => _hasActivitySupport.Value;

    public void Reset()
    {
        // Earlier repositories are dropped, and the map is rebuilt from the current sources on
        // next use.
        _reposBySource = new Lazy<Task<Dictionary<string, ObjectRepository>>>(() => BuildObjectRepos());
        _repoInitTasks.Clear();
    }

    public async Task<ObjectModel[]> GetObjectsRecursiveAsync(LibrarySourceModel source, ObjectModel parent, CancellationToken ct, bool createIfNotExists = false)
    {
        await WaitForRepoInitializations();
        var repo = await GetRepo(source, createIfNotExists);
        return await GetObjectsRecursiveInnerTask(parent, repo, ct);
    }

    public async Task<ObjectModel[]> GetObjectsMetadataRecursiveAsync(LibrarySourceModel source, ObjectModel parent, CancellationToken ct, bool createIfNotExists = false)
    {
        // Here the lookup runs before the wait, so an initialization started by creating the
        // repository is also awaited.
        var repo = await GetRepo(source, createIfNotExists);
        await WaitForRepoInitializations();
        return await GetObjectsRecursiveInnerTask(parent, repo, ct, onlyMetadata: true);
    }

    /// <summary>
    /// Walks the tree depth first and adds a node's children before descending, leaving out the
    /// parent itself. For example, with root children A and B and A's child A1, the result is A, B,
    /// A1.
    /// </summary>
    internal async Task<ObjectModel[]> GetObjectsRecursiveInnerTask(ObjectModel parent, ObjectRepository repo, CancellationToken ct, bool onlyMetadata = false)
    {
        var allChildren = new List<ObjectModel>();

        async Task BuildTree(ObjectModel parent)
        {
            var children = onlyMetadata ? await GetObjectsMetadataInternal(parent, repo, ct) : await GetObjectsInternal(parent, repo, ct);
            if (children != null)
            {
                allChildren.AddRange(children);
                foreach (var child in children)
                {
                    await BuildTree(child);
                }
            }
        }

        await BuildTree(parent);

        return allChildren.ToArray();
    }

    /// <summary>
    /// Every mapped object's taxonomy type is registered; SelectionName is left for callers to
    /// fill.
    /// </summary>
    internal ObjectModel Map(LibraryObject obj)
    {
        if (obj == null)
            return null;

        var result = new ObjectModel
        {
            Reference = obj.Reference,
            ParentRef = obj.ParentRef,
            Type = obj.Type,
            Name = obj.Name,
            Description = obj.Description,
            Id = obj.Id,
            TaxonomyType = obj.TaxonomyType,
        };

        _taxonomyService.RegisterType(obj.TaxonomyType);
        return result;
    }

    /// <summary>
    /// Reference is not copied, so an existing object keeps its identity while the other fields are
    /// overwritten.
    /// </summary>
    internal LibraryObject Map(LibraryObject obj, ObjectModel model)
    {
        if (model == null)
            return obj;

        obj.Name = model.Name;
        obj.Description = model.Description;
        obj.Type = model.Type;
        obj.ParentRef = model.ParentRef;
        obj.Id = model.Id;
        obj.TaxonomyType = model.TaxonomyType;
        _taxonomyService.RegisterType(model.TaxonomyType);
        return obj;
    }

    internal async Task<ObjectModel> SaveAsync(LibrarySourceModel source, ObjectModel model, CancellationToken ct)
    {
        // A model with no Reference is treated as new and added; otherwise the stored object is
        // fetched and updated.
        var toAdd = model.Reference == null;

        var repo = await GetRepo(source, createIfNotExists: true, ct);
        var obj = toAdd ? new LibraryObject() : await repo.Get(model.Reference, ct);
        
        obj = Map(obj, model);
        _taxonomyService.RegisterRecent(obj.TaxonomyType);
        // Add receives ParentRef so the new object is placed under its parent.
        obj = toAdd ? await repo.Add(obj, ct, obj.ParentRef) : await repo.Update(obj, ct);

        // Only newly added App objects store a selection name; updates leave the stored value as
        // it was.
        if (toAdd && model.Type == "App")
        {
            await SaveSelectionName(repo, obj, model, ct);
        }

        var result = Map(obj);
        // The returned selection name is read back through the repository, not taken from the
        // model.
        result.SelectionName = await GetSelectionName(repo, obj, ct);
        return result;
    }

    private async Task<Dictionary<string, ObjectRepository>> BuildObjectRepos()
    {
        var sources = GetAvailableSources();
        var repos = new Dictionary<string, ObjectRepository>();

        // Sources are created one after another; if two share an Id, the indexer keeps the later
        // one.
        foreach (var source in sources)
        {
            var repo = await CreateRepo(source, CancellationToken.None);
            repos[source.Id] = repo;
        }

        return repos;
    }

    private async Task<ObjectModel[]> GetObjectsInternal(ObjectModel parent, ObjectRepository repo, CancellationToken ct)
    {
        if (repo == null)
            return Array.Empty<ObjectModel>();

        var children = (await EnumerateObjects(parent, repo, ct)).ToList();


        // For a top-level listing, each child's name is resolved by walking the repository. Deeper
        // levels copy the parent's SelectionName and skip the walk.
        if (parent?.Reference == null)
        {
            foreach (var child in children)
            {
                child.Model.SelectionName = await GetSelectionName(repo, child.Obj, ct);
            }
        }
        else
        {
            foreach (var child in children)
            {
                child.Model.SelectionName = parent.SelectionName;
            }
        }

        return children.Select(a => a.Model).ToArray();

    }

    /// <summary>
    /// Unlike GetObjectsInternal, this leaves SelectionName unset on every result.
    /// </summary>
    private async Task<ObjectModel[]> GetObjectsMetadataInternal(ObjectModel parent, ObjectRepository repo, CancellationToken ct)
    {
        if (repo == null)
            return Array.Empty<ObjectModel>();

        var children = (await EnumerateObjects(parent, repo, ct)).ToList();
        return children.Select(a => a.Model).ToArray();

    }

    private async Task<List<MappedLibraryObject>> EnumerateObjects(ObjectModel parent, ObjectRepository repo, CancellationToken ct)
    {
        // A null parent, or one without a Reference, passes a null reference, which enumerates the
        // top level.
        var children = (await repo.Enumerate(ct, parent?.Reference)).Select(a => new MappedLibraryObject { Obj = a, Model = Map(a) }).ToList();
        return children;
    }

    private sealed class MappedLibraryObject
    {
        public LibraryObject Obj { get; set; }
        public ObjectModel Model { get; set; }
    }

    /// <summary>
    /// Recurses upward: an App returns its "ObjectSelectionName" content, and any other object asks
    /// its parent. A chain with no App ancestor ends in null. For a screen under an App, one
    /// GetParent step reaches the App and its content is returned.
    /// </summary>
    private async Task<string> GetSelectionName(ObjectRepository repo, LibraryObject obj, CancellationToken ct)
    {
        if (obj.Type == "App")
        {
            return await repo.GetContent(obj.Reference, "ObjectSelectionName", ct);
        }

        var parent = await repo.GetParent(obj.Reference, ct);

        if (parent == null)
            return null;

        return await GetSelectionName(repo, parent, ct);
    }

    private bool HasActivitySupportInternal()
    {
        // Any exception from the feature check counts as no support.
        try
        {
            var canDependOnType = IsSupportedUnsafe();

            if (canDependOnType)
            {
                ActivitySupportInitializedCallback?.Invoke();
            }

            return canDependOnType;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Kept out of line so that a failure to resolve PlatformInformation surfaces when this method
    /// is compiled at the call, inside the caller's try, rather than when the caller is compiled.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool IsSupportedUnsafe()
        => PlatformInformation.HasFeature("ObjectRepositoryV1");

    private static async Task SaveSelectionName(ObjectRepository repo, LibraryObject obj, ObjectModel model, CancellationToken ct)
    {
        // No content is written when the model carries no selection name.
        if (model?.SelectionName == null)
        {
            return;
        }

        await repo.AddContent(obj.Reference, "ObjectSelectionName", model.SelectionName, ct);
    }

    private void SetBehaviour(LibrarySourceModel source, FileSystemSource src)
    {
        // When unsupported, Behaviour keeps whatever default FileSystemSource has, and
        // RepositoryBehaviour is never touched.
        if (!GetIsSupported())
        {
            return;
        }

        SetBehaviourInternal(source, src);
    }

    /// <summary>
    /// Kept out of line so that RepositoryBehaviour is referenced only once GetIsSupported has
    /// returned true.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void SetBehaviourInternal(LibrarySourceModel sourceModel, FileSystemSource fsSource)
    {
        // Sources flagged for relative references get assembly-relative resolution; all others get
        // the default behaviour.
        fsSource.Behaviour = sourceModel.RelativeReferenceBehaviour
            ? RepositoryBehaviour.AssemblyRelativeReferenceBehaviour
            : RepositoryBehaviour.DefaultBehaviour;
    }
}
