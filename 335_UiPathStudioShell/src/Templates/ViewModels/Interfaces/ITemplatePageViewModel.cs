using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using UiPath.Studio.App.Collections;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Templates.Settings;

namespace UiPath.Studio.Shell.Templates.ViewModels.Interfaces
{
    /// <summary>
    /// Page model for browsing templates. It exposes the favorites list and the commands on
    /// template versions.
    /// </summary>
    internal interface ITemplatePageViewModel
    {
        /// <summary>
        /// Command corresponding to the "Pin" button in the UI. Pins the given template.
        /// </summary>
        public Command<ITemplateVersionViewModel> PinCommand { get; }

        /// <summary>
        /// Command corresponding to the "Remove from favorites" button in the UI. Removes the given template from the favorites list.
        /// </summary>        
        public Command<ITemplateVersionViewModel> RemoveFromFavoritesCommand { get; }

        /// <summary>
        /// The view binds each version's details button to this command.
        /// </summary>
        [SuppressMessage("ReSharper", "MemberCanBeMadeStatic.Local")]

        public IAsyncCommand<ITemplateVersionViewModel> ShowDetailsCommand { get; }

        /// <summary>
        /// The result of a search. The view binds to this collection to get the list of templates.
        /// </summary>
        public NotifyCollectionChangedList<ITemplateViewModel> FavoriteTemplates { get; }

        /// <summary>
        /// Starts a new search session.
        /// </summary>
        public Task Initialize();

        /// <summary>
        /// Adds or updates a favorite nuget template that is not included in the current search results.
        /// </summary>
        public ITemplateViewModel AddOrUpdateFavoriteTemplate(FavoriteNugetTemplate nuget);

        /// <summary>
        /// Resolves a package by name.
        /// </summary>
        /// <param name="packageId">The ID of the package to resolve</param>
        public Task<ITemplateViewModel> ResolvePackage(string packageId);

        /// <summary>
        /// Saves the settings to the disk.
        /// </summary>
        public void SaveSettings(bool persistFavorites = false);
    }
}
