/*
 * Mutable record of one favorited template. Its Id and pin state are set through the constructor,
 * and it also holds an optional author, version and last-used version. Last-use and publish times
 * are nullable, so an entry can exist with neither set.
 */
using System;

namespace UiPath.Studio.Templates.Settings
{
    public class FavoriteTemplate
    {
        public FavoriteTemplate(string id, bool isPinned)
        {
            Id = id;
            IsPinned = isPinned;
        }

        /// <summary>
        /// Chains to the main constructor, giving a null Id and IsPinned false.
        /// </summary>
        public FavoriteTemplate() : this(null, false)
        {
        }

        public string Author { get; set; }

        public string Id { get; set; }

        public bool IsPinned { get; set; }

        public string LastUsedVersion { get; set; }

        public DateTime? LastUseTime { get; set; }

        public DateTime? PublishDate { get; set; }

        public string Version { get; set; }
    }
}
