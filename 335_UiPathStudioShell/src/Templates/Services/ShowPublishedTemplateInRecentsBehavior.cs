/*
 * Adds a freshly published template to the templates page favourites. Attach subscribes to
 * PublishCompleted. The synchronous handler drops failed and non-template publishes, then starts
 * TryAddToRecents and keeps its task in HandlePublishTask. The core step pulls the pack result,
 * settings and feed URL out of the event, confirms through TemplateFeedCheck that the feed is a
 * template source, builds a FavoriteNugetTemplate and saves it through the view model. Every
 * exception on that path is traced and swallowed.
 */
using System;
using System.Threading.Tasks;
using UiPath.Project;
using UiPath.Shared;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.ProjectPackager.Publish.Services.Interfaces;
using UiPath.Studio.ProjectPackager.Packager.Models;
using UiPath.Studio.Shell.Templates.ViewModel;
using UiPath.Studio.Shell.Templates.ViewModels.Interfaces;
using UiPath.Studio.Templates.Settings;

namespace UiPath.Studio.Shell.Templates.Services
{
    internal class ShowPublishedTemplateInRecentsBehavior
    {
        private readonly ITemplatePageViewModel _vm;
        private readonly IPublishEventsService _publishEventsService;
        private readonly TemplateFeedCheck _feedCheck;
        /// <summary>
        /// Starts completed and is replaced on each qualifying publish, so awaiting it waits for
        /// the latest add; an earlier task is not awaited before a new one starts.
        /// </summary>
        public Task HandlePublishTask = Task.CompletedTask;

        /// <summary>
        /// The factory used by Autofac
        /// </summary>
        public delegate ShowPublishedTemplateInRecentsBehavior Factory(TemplatesPageViewModel vm);

        public ShowPublishedTemplateInRecentsBehavior(ITemplatePageViewModel vm, IPublishEventsService publishEventsService, TemplateFeedCheck feedCheck)
        {
            _vm = vm;
            _publishEventsService = publishEventsService;
            _feedCheck = feedCheck;
        }

        public void Attach()
        {
            _publishEventsService.PublishCompleted += OnPublishComplete;
        }

        private void OnPublishComplete(object sender, PublishCompletedArgs e)
        {
            if (!e.Success)
            {
                return;
            }

            if (e.Settings.PublishOutputType != PublishOutputType.TemplateProject)
            {
                return; // only add to recents if Template type
            }

            // The event handler returns without waiting; the work continues on the stored task.
            HandlePublishTask = TryAddToRecents(e);
        }

        /// <summary>
        /// Wraps the core so that any exception, including a null FeedModel or a failing feed
        /// check, is traced instead of leaking from the unawaited task.
        /// </summary>
        private async Task TryAddToRecents(PublishCompletedArgs e)
        {
            try
            {
                await TryAddToRecentsCore(e);
            }
            catch (Exception ex)
            {
                ex.Trace(nameof(TryAddToRecents));
            }
        }

        private async Task TryAddToRecentsCore(PublishCompletedArgs e)
        {
            // On true, result, usedFeedUrl and settings are all non-null, and the URL is
            // non-empty.
            if (!ShouldAddToRecents(e, out BuildPackageResult result, out var usedFeedUrl, out IPublishSettings settings)) 
                return;

            // A feed that is not among the template search sources is traced as an error, and
            // nothing is added.
            if (!await _feedCheck.IsTemplatesFeed(usedFeedUrl))
            {
                System.Diagnostics.Trace.TraceError("ShowPublishedTemplateInRecentsBehavior: publish URL not handled");
                return;
            }

            var favTemplate = CreateFavoriteModel(result, settings);

            // The entry is added or updated first, and only then are settings saved with
            // favourites, so the new entry is written.
            _vm.AddOrUpdateFavoriteTemplate(favTemplate);
            _vm.SaveSettings(persistFavorites: true);
        }

        private bool ShouldAddToRecents(PublishCompletedArgs e, out BuildPackageResult result, out string usedFeedUrl, out IPublishSettings settings)
        {
            usedFeedUrl = null;
            settings = null;
            // Null if the result is not an INugetPublishResult or if its inner result or pack
            // result is missing.
            result = (e.Result as INugetPublishResult)?.InnerResult?.PackResult;
            if (result == null)
            {
                System.Diagnostics.Trace.TraceError("ShowPublishedTemplateInRecentsBehavior: unexpected publish result type");
                return false;
            }

            settings = e.Settings;
            if (settings == null)
            {
                System.Diagnostics.Trace.TraceError("ShowPublishedTemplateInRecentsBehavior: missing publish settings");
                return false;
            }

            // A null FeedModel throws here; TryAddToRecents traces it.
            usedFeedUrl = e.Settings.FeedModel.FeedUrl;
            if (string.IsNullOrEmpty(usedFeedUrl))
            {
                System.Diagnostics.Trace.TraceError("ShowPublishedTemplateInRecentsBehavior: no publish URL");
                return false;
            }

            return true;
        }

        private static FavoriteNugetTemplate CreateFavoriteModel(BuildPackageResult result, IPublishSettings settings)
        {
            // Id and version come from the built package, author from the pack result, and
            // description, icon and name from the publish settings. The entry is unpinned and
            // dated with local time.
            return new FavoriteNugetTemplate(result.NuGetPackage.Id, isPinned: false)
            {
                Description = settings.PackageDescription,
                Author = result.Author,
                Version = result.NuGetPackage.Version,
                PublishDate = DateTime.Now,
                IconUri = settings.PackageIconUrl,
                Name = settings.PackageName
            };
        }
    }
}
