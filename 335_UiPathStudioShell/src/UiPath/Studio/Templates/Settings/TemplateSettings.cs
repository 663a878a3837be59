/*
 * Groups template settings: a filter id, prerelease and custom-favorites flags, and separate
 * arrays of pinned legacy and NuGet favorites, which are null until set.
 */
namespace UiPath.Studio.Templates.Settings
{
    public class TemplateSettings
    {
        public string FilterId { get; set; }

        public bool HasCustomFavorites { get; set; }

        public bool IncludePrerelease { get; set; }

        public FavoriteLegacyTemplate[] PinnedLegacy { get; set; }

        public FavoriteNugetTemplate[] PinnedNuget { get; set; }
    }
}
