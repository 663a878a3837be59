// Stand-in for the language server's metadata reference cache and reference comparer
// (OmniSharp.Roslyn, not served here).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Composition;
using System.IO;
using Microsoft.CodeAnalysis;

namespace OmniSharp.Services
{
    /// <summary>
    /// One reference per assembly file, made again once the file has been rewritten.
    /// </summary>
    [Export, Shared]
    public class MetadataFileReferenceCache
    {
        private readonly ConcurrentDictionary<string, (DateTime LastWriteTime, MetadataReference Reference)> _references = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Throws when the file is missing or is no assembly.
        /// </summary>
        public MetadataReference GetMetadataReference(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("The assembly file was not found.", path);
            }

            var lastWriteTime = File.GetLastWriteTimeUtc(path);
            if (_references.TryGetValue(path, out var cached) && cached.LastWriteTime == lastWriteTime)
            {
                return cached.Reference;
            }

            // Reading the modules now makes a file that is no assembly fail here.
            var metadata = AssemblyMetadata.CreateFromFile(path);
            metadata.GetModules();
            var reference = metadata.GetReference(filePath: path);
            _references[path] = (lastWriteTime, reference);
            return reference;
        }
    }
}

namespace OmniSharp.Roslyn.Utilities
{
    /// <summary>
    /// File references are equal when they name the same file; other references only to
    /// themselves.
    /// </summary>
    public sealed class MetadataReferenceEqualityComparer : IEqualityComparer<MetadataReference>
    {
        public static readonly MetadataReferenceEqualityComparer Instance = new();

        public bool Equals(MetadataReference x, MetadataReference y) =>
            ReferenceEquals(x, y)
            || x is PortableExecutableReference { FilePath: { } xPath } && y is PortableExecutableReference { FilePath: { } yPath }
               && string.Equals(xPath, yPath, StringComparison.OrdinalIgnoreCase);

        public int GetHashCode(MetadataReference obj) =>
            obj is PortableExecutableReference { FilePath: { } path } ? StringComparer.OrdinalIgnoreCase.GetHashCode(path) : obj.GetHashCode();
    }
}
