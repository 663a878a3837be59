/*
 * Copies a library object from one object repository to another, optionally with all its
 * descendants. Initialize must run first to load both repositories; until then Copy returns null.
 * When the caller keeps the source's parent and Id, Copy matches the source's ancestors against
 * the destination. Ancestors missing there are copied too, attached under the deepest one that
 * exists. With relative references, an App or AppVersion is first redirected to an AppVersion. The
 * source repository's Copy does the actual transfer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Platform.ObjectLibrary;
using UiPath.Studio.ObjectBrowser.Models;

namespace UiPath.Studio.ObjectBrowser.Workflow.Services;

public sealed class ObjectCopyService
{
    private readonly LibrarySourceModel _source;
    private readonly LibrarySourceModel _destination;

    private ObjectRepository _sourceRepo;
    private ObjectRepository _destRepo;
    
    public ObjectCopyService(LibrarySourceModel source, LibrarySourceModel destination)
    {
        _source = source;
        _destination = destination;
    }

    /// <summary>
    /// The factory is awaited for the source with false, then for the destination with true.
    /// </summary>
    public async Task Initialize(Func<LibrarySourceModel, bool, Task<ObjectRepository>> getRepo)
    {
        _sourceRepo = await getRepo(_source, false);
        _destRepo = await getRepo(_destination, true);
    }

    public async Task<LibraryObject> Copy(string sourceRef, LibraryObject data, CancellationToken ct, bool copyChilds)
    {
        // Returns null instead of throwing if Initialize has not run, data is null or sourceRef
        // does not resolve.
        if (_sourceRepo is null || _destRepo is null || data is null) return null;
        var source = await _sourceRepo.Get(sourceRef, ct);
        if (source is null) return null;
        // Only when the caller keeps the source's parent and Id are version redirection and the
        // ancestor path applied.
        var sameParent = data.ParentRef == source.ParentRef && data.Id == source.Id;
        if (_destination.RelativeReferenceBehaviour && sameParent)
        {
            var version = await HandleRelativeAppVersion(source, data, ct);
            if (version is not null)
            {
                source = version;
                sourceRef = version.Reference;
            }
        }

        var path = sameParent ? await GetPath(source, ct) : Enumerable.Empty<PathEntry>();
        // For a path App (exists), Folder (missing), Sub (missing), lastExisting is App and
        // parentsToAdd is Folder, Sub.
        var lastExisting = path?.TakeWhile(a => a.Destination is not null).LastOrDefault();
        var parentsToAdd = path?.SkipWhile(a => a.Destination is not null).ToList();
        // Copying starts at the topmost missing ancestor, or at the object itself when none is
        // missing.
        var toCopy = parentsToAdd?.FirstOrDefault()?.Source ?? source;
        var children = await GetAllChildren(sourceRef, ct);
        // Order is missing ancestors top-down, then the object, then every descendant, each before
        // its own subtree.
        var childRefs = parentsToAdd.Select(a => a.Source.Reference).Concat(new[] { sourceRef }).Concat(children.Select(a => a.Reference)).ToList();
        // Without relative references, a missing first object under an existing App makes the copy
        // start from the App itself with its Id cleared, and the App joins the front of the
        // child list.
        if (!_destination.RelativeReferenceBehaviour && lastExisting?.Source.Type == "App" &&
            await _destRepo.Get(await _destRepo.GetReference(toCopy.Id, lastExisting.Destination.Reference, ct), ct) is null) 
        {
            childRefs.Insert(0, lastExisting.Source.Reference);
            toCopy = lastExisting.Source;
            toCopy.Id = null;
            lastExisting = null;
        }
        // When the object itself is the start, the caller's data replaces it but keeps the source
        // reference.
        if (toCopy.Reference == source.Reference)
        {
            data.Reference = toCopy.Reference;
            toCopy = data;
        }

        if (lastExisting is not null)
            toCopy.ParentRef = lastExisting.Destination.Reference;
        // Only the starting object is sent, which may be an ancestor rather than the requested
        // object.
        if (!copyChilds)
            childRefs = new List<string>() { toCopy.Reference };

        return await _sourceRepo.Copy(toCopy.Reference, childRefs, toCopy, _destRepo, ct);
    }

    private async Task<LibraryObject> HandleRelativeAppVersion(LibraryObject source, LibraryObject data, CancellationToken ct)
    {
        LibraryObject version = null;
         // Only App and AppVersion are handled; an App yields its first AppVersion, and other
         // types leave source unchanged.
         if (source.Type == "App")
             version = (await _sourceRepo.Enumerate(ct, source.Reference, "AppVersion")).FirstOrDefault();
         else if (source.Type == "AppVersion")
             version = source;
         if (version is null)
             return null;
        // The version's parent is mapped into the destination through its local Id.
        var parentRef = await _destRepo.GetReference(await _destRepo.GetLocalId(version.ParentRef, ct), ct);
        var exists = await _destRepo.Get(await _destRepo.GetReference(version.Id, parentRef, ct), ct);

        data.ParentRef = version.ParentRef;
        data.Name = data.Type == "AppVersion" ? data.Name : version.Name;
        data.Type = version.Type;
        // The Id is cleared when the destination already holds an object with this Id under that
        // parent.
        data.Id = exists is not null ? null : version.Id;
        return version;
    }

    private async Task<IEnumerable<LibraryObject>> GetAllChildren(string sourceRef, CancellationToken ct)
    {
        // Children of each level are enumerated concurrently with Task.WhenAll.
        return (await Task.WhenAll((await _sourceRepo.Enumerate(ct, sourceRef, null)).Select(async a => new
        {
            Obj = a,
            Children = await GetAllChildren(a.Reference, ct)
        }))).SelectMany(a => new[] { a.Obj }.Concat(a.Children));
    }

    private async Task<List<PathEntry>> GetPath(LibraryObject source, CancellationToken ct)
    {
        var result = new List<PathEntry>();
        var current = source;
        // Climbs ParentRef until Get returns null; reversing then puts the root first.
        while ((current = await _sourceRepo.Get(current.ParentRef, ct)) != null)
            result.Add(new PathEntry()
            {
                Source = current
            });
        result.Reverse();
        PathEntry parentDest = null;
        foreach (var entry in result)
        {
            // Each destination reference comes from the source Id under the previous entry's
            // destination reference; the root uses a null parent.
            var destRef = await _destRepo.GetReference(entry.Source.Id, parentDest?.DestinationRef, ct);
            entry.DestinationRef = destRef;
            entry.Destination = await _destRepo.Get(destRef, ct);
            parentDest = entry;
        }
        return result;
    }

    private sealed class PathEntry
    {
        public LibraryObject Source { get; set; }
        public string DestinationRef { get; set; }
        public LibraryObject Destination { get; set; }
    }
}
