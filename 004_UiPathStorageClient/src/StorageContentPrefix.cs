using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Storage.Client
{
    /// <summary>
    /// Description of the prefix used to separate the contents of a bucket.For instance, lets say that you have
    /// the path "A/B/C/Test.txt". In this sample, Levels = "A", "B", "C" and the object name = Test.txt. The key is usually never 
    /// captured as part of the content prefix.
    /// </summary>
    public sealed class StorageContentPrefix : IEquatable<StorageContentPrefix>
    {
        /// <summary>
        /// Levels part of the content prefix.
        /// </summary>
        public IList<string> Levels => _levels;

        /// <summary>
        /// Checks whether the levels collection is empty or not.
        /// </summary>
        public bool IsEmpty => _levels.Count == 0;

        /// <exclude />
        private readonly List<string> _levels = new List<string>();

        /// <exclude />
        public StorageContentPrefix()
        {
        }

        /// <exclude />
        public StorageContentPrefix(IEnumerable<string> levels)
        {
            // Empty or whitespace levels are dropped here as well, so every constructor gives the
            // same filtering.
            Add(levels);
        }

        /// <exclude />
        public StorageContentPrefix(params string[] levels) : this((IEnumerable<string>)(levels ?? new string[0]))
        {
        }

        public StorageContentPrefix(StorageContentPrefix contentPrefix)
        {
            Add(contentPrefix);
        }

        /// <summary>
        /// The levels of the given prefix come first, then the extra levels. RewireLocation relies
        /// on this to put the virtual bucket name after the configured prefix.
        /// </summary>
        public StorageContentPrefix(StorageContentPrefix contentPrefix, params string[] levels)
            : this(contentPrefix)
        {
            Add(levels);
        }

        /// <summary>
        /// Content prefix-aware overload of the equality method.
        /// </summary>
        /// <param name="other">The other instance to check.</param>
        /// <returns>True if all the levels in both instances are the same.</returns>
        public bool Equals(StorageContentPrefix other)
        {
            return other != null && _levels.SequenceEqual(other._levels);
        }

        /// <summary>
        /// Content prefix-aware overload of the equality method.
        /// </summary>
        /// <param name="obj">The other instance to check.</param>
        /// <returns>True if all the levels in both instances are the same.</returns>
        public override bool Equals(object obj) => Equals(obj as StorageContentPrefix);

        public override int GetHashCode()
        {
            int hash = 1;
            // Hash built in sequence order, consistent with the ordered SequenceEqual in Equals.
            foreach (var level in _levels) hash = hash * 31 + level.GetHashCode();
            return hash;
        }

        public override string ToString() => string.Join("/", _levels);

        public StorageContentPrefix Clone() => new StorageContentPrefix(this);

        /// <summary>
        /// A null source adds nothing.
        /// </summary>
        public StorageContentPrefix Add(StorageContentPrefix source) => Add(source?._levels);

        public StorageContentPrefix Add(IEnumerable<string> levels)
        {
            // Blank levels are skipped, so an instance never holds empty or whitespace levels when
            // it is built through Add.
            if (levels != null) _levels.AddRange(levels.Where(x => !string.IsNullOrWhiteSpace(x)));
            return this;
        }

        public StorageContentPrefix Add(params string[] levels) => Add((IEnumerable<string>)levels);

        /// <summary>
        /// Length of the levels joined with "/": the characters of all levels plus one separator
        /// between each pair. For example, "a" and "bc" give 3 + 1 = 4. An empty prefix gives 0,
        /// not -1.
        /// </summary>
        public int CalculateLength() => _levels.Count == 0 ? 0 : (_levels.Sum(x => x.Length) + _levels.Count - 1);
    }
}
