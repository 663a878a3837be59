/*
 * Replaces the usual publish success message when a template project is published to a feed that
 * the template search lists. Attach stores the templates page key and subscribes to the
 * preview-publish-completed event. The handler filters by output type, takes the inner NuGet
 * result and checks the feed through TemplateFeedCheck. It then shows an information box whose
 * link opens the templates dashboard page, and marks the event handled. Any exception inside the
 * handler is traced and not rethrown.
 */
using System;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.UserControls.CustomMessageBox;
using UiPath.Studio.ProjectPackager.Publish.Services.Interfaces;
using UiPath.Studio.Shell.LocalizationResources;
using UiPath.Shared;
using UiPath.Studio.Shared;

namespace UiPath.Studio.Shell.Templates.Services
{
    internal class ShowCustomPublishSuccessMessage
    {
        private readonly TemplateFeedCheck _feedCheck;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IPublishEventsService _publishEventsService;
        private readonly IRibbonManagementService _ribbonManagementService;

        /// <summary>
        /// Null until Attach runs; ShowTemplatePage passes it to the ribbon service when the link
        /// is clicked.
        /// </summary>
        private string _templatesPageKey;

        public ShowCustomPublishSuccessMessage(TemplateFeedCheck feedCheck, IPublishEventsService publishEventsService, IMessageBoxService messageBoxService, IRibbonManagementService ribbonManagementService)
        {
            _feedCheck = feedCheck;
            _publishEventsService = publishEventsService;
            _messageBoxService = messageBoxService;
            _ribbonManagementService = ribbonManagementService;
        }

        /// <summary>
        /// Used both as the link target in the message text and as the Uri given to the handler, so
        /// a click on the link reaches ShowTemplatePage.
        /// </summary>
        public const string MessageUri = "ShowCustomPublishSuccessMessage://";

        public void Attach(string templatesPageKey)
        {
            _templatesPageKey = templatesPageKey;

            _publishEventsService.PreviewPublishCompleted += OnPreviewPublishCompleted;
        }

        private async Task OnPreviewPublishCompleted(object sender, PreviewPublishCompletedArgs e)
        {
            // Publishes of any other output type return at once and leave Handled untouched.
            if (e.CompletedArgs.Settings.PublishOutputType != Studio.Contracts.Publish.PublishOutputType.TemplateProject)
            {
                return;
            }

            try
            {
                // Null when the result is not an INugetPublishResult or has no inner result; then
                // the error is traced and Handled stays unset.
                var publishResult = ((e.CompletedArgs.Result as INugetPublishResult)?.InnerResult);
                if (publishResult == null)
                {
                    System.Diagnostics.Trace.TraceError("ShowCustomPublishSuccessMessage: unexpected result type");
                    return;
                }

                var usedFeedUrl = e.CompletedArgs.Settings.FeedModel.FeedUrl;
                if (!await _feedCheck.IsTemplatesFeed(usedFeedUrl))
                {
                    return;
                }

                var link = $"[{strings.StartPageView_TemplatesLabel}]({MessageUri})";
                // The format receives the publish message followed by a newline as its first
                // argument and the link as its second.
                var message = string.Format(strings.TemplatesPageView_CustomPublishMessage, publishResult.PublishMessage + Environment.NewLine, link);

                _messageBoxService
                    ?.Information(message)
                    .WithCopyToClipboardCommand()
                    .WithUriHandler(new MessageBoxUriHandler{
                        Uri = new Uri(MessageUri),
                        UriHandler = ShowTemplatePage
                    })
                    .WithDetails(e.Details)
                    .Show();

                // Set only after the feed check passed and the box was built and shown without an
                // exception.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                ex.Trace(nameof(ShowCustomPublishSuccessMessage));
            }
        }

        private void ShowTemplatePage() => _ribbonManagementService.ShowDashboardPage(_templatesPageKey);
    }
}
