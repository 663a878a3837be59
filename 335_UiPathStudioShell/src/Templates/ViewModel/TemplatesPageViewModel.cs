using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.App.Collections;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Shell.Templates.Search.Interfaces;
using UiPath.Studio.Shell.Templates.ViewModels.Interfaces;
using UiPath.Studio.Templates.Settings;

namespace UiPath.Studio.Shell.Templates.ViewModel
{
    /// <summary>
    /// The templates page: the favorite templates (kept in the template settings, pinned ones first),
    /// pinning and removing them, and a search session over the template sources.
    /// </summary>
    internal class TemplatesPageViewModel : ITemplatePageViewModel
    {
        private readonly ITemplateSearchService _searchService;
        private readonly ISettingsService _settingsService;
        private TemplateSettings _settings;
        private IRootTemplateSearchSession _session;
        private bool _favoritesChanged;

        public TemplatesPageViewModel(ITemplateSearchService searchService, ISettingsService settingsService, ICommandFactory commandFactory)
        {
            _searchService = searchService;
            _settingsService = settingsService;
            PinCommand = commandFactory.CreateCommand<ITemplateVersionViewModel>(version => SetPinned(version?.Parent, true));
            RemoveFromFavoritesCommand = commandFactory.CreateCommand<ITemplateVersionViewModel>(version => RemoveFavorite(version?.Parent));
            ShowDetailsCommand = commandFactory.CreateTaskCommand<ITemplateVersionViewModel>(version => version.GetDetailsCollection(), version => version != null);
        }

        public Command<ITemplateVersionViewModel> PinCommand { get; }

        public Command<ITemplateVersionViewModel> RemoveFromFavoritesCommand { get; }

        public IAsyncCommand<ITemplateVersionViewModel> ShowDetailsCommand { get; }

        public NotifyCollectionChangedList<ITemplateViewModel> FavoriteTemplates { get; } = new NotifyCollectionChangedList<ITemplateViewModel>();

        /// <summary>Reads the favorites from the settings and starts a new search session (the one before is cancelled).</summary>
        public async Task Initialize()
        {
            _settings = _settingsService.GetSettingObject<TemplateSettings>() ?? new TemplateSettings();
            FavoriteTemplates.Clear();
            FavoriteTemplates.AddRange((_settings.PinnedNuget ?? new FavoriteNugetTemplate[0])
                .OrderByDescending(f => f.IsPinned)
                .Select(f => (ITemplateViewModel)new TemplateViewModel(f)));
            _favoritesChanged = false;

            _session?.Cancel();
            _session = await _searchService.CreateSearchSession(new TemplateSearchArgs(string.Empty, new string[0], _settings.IncludePrerelease));
        }

        public ITemplateViewModel AddOrUpdateFavoriteTemplate(FavoriteNugetTemplate nuget)
        {
            var existing = FavoriteTemplates.OfType<TemplateViewModel>().FirstOrDefault(t => t.Id == nuget.Id);
            if (existing != null)
            {
                nuget.IsPinned = existing.IsPinned;
                FavoriteTemplates.Remove(existing);
            }

            var template = new TemplateViewModel(nuget);
            FavoriteTemplates.Insert(0, template);
            _favoritesChanged = true;
            return template;
        }

        /// <summary>The favorite template of the package; null when it is none of the favorites.</summary>
        public Task<ITemplateViewModel> ResolvePackage(string packageId)
            => Task.FromResult(FavoriteTemplates.FirstOrDefault(t => t.Id == packageId));

        /// <summary>Writes the favorites to the settings when they changed, or always with <paramref name="persistFavorites"/>.</summary>
        public void SaveSettings(bool persistFavorites = false)
        {
            if (!persistFavorites && !_favoritesChanged)
            {
                return;
            }

            _settings ??= _settingsService.GetSettingObject<TemplateSettings>() ?? new TemplateSettings();
            _settings.PinnedNuget = FavoriteTemplates.OfType<TemplateViewModel>().Select(t => t.ToFavorite()).ToArray();
            _settings.HasCustomFavorites = true;
            _settingsService.SetSettingObject(_settings);
            _favoritesChanged = false;
        }

        private void SetPinned(ITemplateViewModel template, bool isPinned)
        {
            if (template == null)
            {
                return;
            }

            template.IsPinned = isPinned;
            _favoritesChanged = true;
            SaveSettings();
        }

        private void RemoveFavorite(ITemplateViewModel template)
        {
            if (template != null && FavoriteTemplates.Remove(template))
            {
                _favoritesChanged = true;
                SaveSettings();
            }
        }
    }

    /// <summary>A favorite template, from its saved entry.</summary>
    internal class TemplateViewModel : ITemplateViewModel
    {
        private readonly FavoriteNugetTemplate _favorite;

        public TemplateViewModel(FavoriteNugetTemplate favorite)
        {
            _favorite = favorite;
        }

        public string Id => _favorite.Id;

        public string Name => _favorite.Name ?? _favorite.Id;

        public string Description => _favorite.Description;

        public string Author => _favorite.Author;

        public string Version => _favorite.Version;

        public System.DateTime? PublishDate => _favorite.PublishDate;

        public System.Uri IconUri => _favorite.IconUri;

        public bool IsPinned
        {
            get => _favorite.IsPinned;
            set => _favorite.IsPinned = value;
        }

        public FavoriteNugetTemplate ToFavorite() => _favorite;
    }
}
