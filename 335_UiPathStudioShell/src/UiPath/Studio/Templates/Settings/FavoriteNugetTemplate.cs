/*
 * Extends a favorite template entry with a display name, a description and an icon URI; the
 * parameterless constructor leaves Id null and IsPinned false.
 */
using System;

namespace UiPath.Studio.Templates.Settings
{
    public class FavoriteNugetTemplate : FavoriteTemplate
    {
        public FavoriteNugetTemplate(string id, bool isPinned) 
            : base(id, isPinned)
        {
        }

        public FavoriteNugetTemplate() : this(null, false)
        {
        }

        public string Description { get; set; }

        public Uri IconUri { get; set; }

        public string Name { get; set; }
    }
}
