/*
 * Adds no members to FavoriteTemplate; the parameterless constructor gives a null Id and an
 * unpinned entry.
 */
namespace UiPath.Studio.Templates.Settings
{
    public class FavoriteLegacyTemplate : FavoriteTemplate
    {
        public FavoriteLegacyTemplate(string id, bool isPinned) : base(id, isPinned)
        {
        }

        public FavoriteLegacyTemplate() : this(null, false)
        {
        }
    }
}
