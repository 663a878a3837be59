// Stand-in for the platform's object library repository: library objects (applications, their
// versions, screens, elements) kept as folders under a source folder, one folder per object named
// by its id, its fields in a ".object" file and each named content in a "<name>.content" file. A
// reference is the path of ids from the source folder ("app/version/screen"). Only what the object
// browser calls; the platform's own index and storage format are not rebuilt.
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace UiPath.Platform.ObjectLibrary
{
    public class LibraryObject
    {
        public string Reference { get; set; }
        public string ParentRef { get; set; }
        public string Id { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string TaxonomyType { get; set; }
    }

    public sealed class ObjectRepository
    {
        /// <summary>The file, in an object's folder, that holds its fields.</summary>
        public const string ObjectFile = ".object";
        private const string ContentExtension = ".content";
        private readonly IFileSystem _fs;
        private readonly string _root;

        internal ObjectRepository(IFileSystem fileSystem, string folderPath)
        {
            _fs = fileSystem;
            _root = folderPath;
        }

        private string PathOf(string reference) =>
            string.IsNullOrEmpty(reference) ? _root : _fs.Path.Combine(new[] { _root }.Concat(reference.Split('/')).ToArray());

        private static string ParentOf(string reference)
        {
            var i = reference.LastIndexOf('/');
            return i < 0 ? null : reference.Substring(0, i);
        }

        public Task<LibraryObject> Get(string reference, CancellationToken ct)
        {
            if (string.IsNullOrEmpty(reference)) return Task.FromResult<LibraryObject>(null);
            var file = _fs.Path.Combine(PathOf(reference), ObjectFile);
            if (!_fs.File.Exists(file)) return Task.FromResult<LibraryObject>(null);
            var x = XElement.Parse(_fs.File.ReadAllText(file));
            return Task.FromResult(new LibraryObject
            {
                Reference = reference,
                ParentRef = ParentOf(reference),
                Id = GetLocalIdOf(reference),
                Type = (string)x.Attribute("Type"),
                Name = (string)x.Attribute("Name"),
                Description = (string)x.Attribute("Description"),
                TaxonomyType = (string)x.Attribute("TaxonomyType")
            });
        }

        public Task<LibraryObject> GetParent(string reference, CancellationToken ct) =>
            string.IsNullOrEmpty(reference) ? Task.FromResult<LibraryObject>(null) : Get(ParentOf(reference), ct);

        /// <summary>The objects directly under the parent (the top level for null), of the type when one is given.</summary>
        public async Task<IEnumerable<LibraryObject>> Enumerate(CancellationToken ct, string parentRef = null, string type = null)
        {
            var folder = PathOf(parentRef);
            var result = new List<LibraryObject>();
            if (!_fs.Directory.Exists(folder)) return result;
            foreach (var dir in _fs.Directory.GetDirectories(folder).OrderBy(d => d, StringComparer.Ordinal))
            {
                ct.ThrowIfCancellationRequested();
                var obj = await Get(GetReferenceOf(_fs.Path.GetFileName(dir), parentRef), ct);
                if (obj != null && (type == null || obj.Type == type)) result.Add(obj);
            }
            return result;
        }

        private static string GetReferenceOf(string id, string parentRef) =>
            string.IsNullOrEmpty(parentRef) ? id : parentRef + "/" + id;

        private static string GetLocalIdOf(string reference) => reference?.Substring(reference.LastIndexOf('/') + 1);

        /// <summary>The reference that an object of that id has under the parent (whether it exists or not).</summary>
        public Task<string> GetReference(string id, string parentRef, CancellationToken ct) =>
            Task.FromResult(id == null ? null : GetReferenceOf(id, parentRef));

        /// <summary>The reference of the first object (top level first) whose id is the local id; null when none.</summary>
        public async Task<string> GetReference(string localId, CancellationToken ct)
        {
            if (localId == null) return null;
            var level = (await Enumerate(ct)).ToList();
            while (level.Count > 0)
            {
                var found = level.FirstOrDefault(o => o.Id == localId);
                if (found != null) return found.Reference;
                var next = new List<LibraryObject>();
                foreach (var o in level) next.AddRange(await Enumerate(ct, o.Reference));
                level = next;
            }
            return null;
        }

        public Task<string> GetLocalId(string reference, CancellationToken ct) => Task.FromResult(GetLocalIdOf(reference));

        /// <summary>The reference of the object under the parent that has the name; null when the name is free.</summary>
        public async Task<string> NameExists(string name, string parentRef, CancellationToken ct) =>
            (await Enumerate(ct, parentRef)).FirstOrDefault(o => string.Equals(o.Name, name, StringComparison.OrdinalIgnoreCase))?.Reference;

        /// <summary>Adds the object under the parent; it keeps its id when that is free there, else it gets a new one.</summary>
        public async Task<LibraryObject> Add(LibraryObject obj, CancellationToken ct, string parentRef = null)
        {
            var id = obj.Id;
            if (string.IsNullOrEmpty(id) || _fs.Directory.Exists(PathOf(GetReferenceOf(id, parentRef))))
                id = Guid.NewGuid().ToString("N");
            obj.Id = id;
            obj.ParentRef = parentRef;
            obj.Reference = GetReferenceOf(id, parentRef);
            _fs.Directory.CreateDirectory(PathOf(obj.Reference));
            return await Update(obj, ct);
        }

        public Task<LibraryObject> Update(LibraryObject obj, CancellationToken ct)
        {
            var x = new XElement("Object");
            void Set(string name, string value) { if (value != null) x.SetAttributeValue(name, value); }
            Set("Type", obj.Type);
            Set("Name", obj.Name);
            Set("Description", obj.Description);
            Set("TaxonomyType", obj.TaxonomyType);
            _fs.File.WriteAllText(_fs.Path.Combine(PathOf(obj.Reference), ObjectFile), x.ToString());
            return Task.FromResult(obj);
        }

        /// <summary>The folder that holds the object.</summary>
        public string GetPath(string reference) => PathOf(reference);

        /// <summary>Removes the object with its contents and everything under it.</summary>
        public Task<bool> Delete(string reference, CancellationToken ct)
        {
            var folder = PathOf(reference);
            if (string.IsNullOrEmpty(reference) || !_fs.Directory.Exists(folder)) return Task.FromResult(false);
            _fs.Directory.Delete(folder, true);
            return Task.FromResult(true);
        }

        /// <summary>The names of the object's contents.</summary>
        public Task<string[]> GetContentNames(string reference, CancellationToken ct)
        {
            var folder = PathOf(reference);
            return Task.FromResult(_fs.Directory.Exists(folder)
                ? _fs.Directory.GetFiles(folder, "*" + ContentExtension).Select(f => _fs.Path.GetFileNameWithoutExtension(f)).OrderBy(n => n, StringComparer.Ordinal).ToArray()
                : new string[0]);
        }

        public Task AddContent(string reference, string name, string data, CancellationToken ct)
        {
            _fs.File.WriteAllText(_fs.Path.Combine(PathOf(reference), name + ContentExtension), data ?? string.Empty);
            return Task.CompletedTask;
        }

        public Task<string> GetContent(string reference, string name, CancellationToken ct)
        {
            var file = _fs.Path.Combine(PathOf(reference), name + ContentExtension);
            return Task.FromResult(_fs.File.Exists(file) ? _fs.File.ReadAllText(file) : null);
        }

        /// <summary>
        /// Copies into the destination: first the root's data (under its ParentRef there) with the content of the
        /// object at reference, then each listed object (parents before children) under the copy of its parent.
        /// </summary>
        public async Task<LibraryObject> Copy(string reference, IEnumerable<string> references, LibraryObject root, ObjectRepository destination, CancellationToken ct)
        {
            var copies = new Dictionary<string, string>();
            var rootCopy = await destination.Add(Clone(root), ct, root.ParentRef);
            await CopyContent(reference, rootCopy.Reference, destination);
            copies[reference] = rootCopy.Reference;
            foreach (var childRef in references)
            {
                if (childRef == null || copies.ContainsKey(childRef)) continue;
                var child = await Get(childRef, ct);
                if (child == null || child.ParentRef == null || !copies.TryGetValue(child.ParentRef, out var parentCopy)) continue;
                var copy = await destination.Add(Clone(child), ct, parentCopy);
                await CopyContent(childRef, copy.Reference, destination);
                copies[childRef] = copy.Reference;
            }
            return rootCopy;
        }

        private static LibraryObject Clone(LibraryObject o) => new LibraryObject
        {
            Id = o.Id, Type = o.Type, Name = o.Name, Description = o.Description, TaxonomyType = o.TaxonomyType
        };

        private Task CopyContent(string from, string to, ObjectRepository destination)
        {
            var folder = PathOf(from);
            if (!_fs.Directory.Exists(folder)) return Task.CompletedTask;
            foreach (var file in _fs.Directory.GetFiles(folder, "*" + ContentExtension))
                destination._fs.File.WriteAllText(destination._fs.Path.Combine(destination.PathOf(to), _fs.Path.GetFileName(file)), _fs.File.ReadAllText(file));
            return Task.CompletedTask;
        }
    }

    /// <summary>How the references of a repository are made: plain, or relative to the assembly that holds the library.</summary>
    public enum RepositoryBehaviour
    {
        DefaultBehaviour,
        AssemblyRelativeReferenceBehaviour
    }
}

namespace UiPath.Platform.ObjectLibrary.FileSystem.Index
{
    using UiPath.Platform.ObjectLibrary;

    /// <summary>The settings of the library's index.</summary>
    public interface IDesignObjectLibrarySettings
    {
        string CacheFileLocation { get; set; }
    }

    /// <summary>A library kept in a folder.</summary>
    public sealed class FileSystemSource
    {
        private readonly IFileSystem _fileSystem;

        public FileSystemSource() : this(new System.IO.Abstractions.FileSystem()) { }

        public FileSystemSource(IFileSystem fileSystem) => _fileSystem = fileSystem;

        public string FolderPath { get; set; }

        public RepositoryBehaviour Behaviour { get; set; }

        public ObjectRepository CreateRepository() => new ObjectRepository(_fileSystem, FolderPath);

        /// <summary>The folder's URI, with the behaviour when references are assembly-relative.</summary>
        public string ToUri()
        {
            var uri = new Uri(_fileSystem.Path.GetFullPath(FolderPath)).AbsoluteUri;
            return Behaviour == RepositoryBehaviour.DefaultBehaviour ? uri : uri + "?behaviour=" + Behaviour;
        }
    }
}
