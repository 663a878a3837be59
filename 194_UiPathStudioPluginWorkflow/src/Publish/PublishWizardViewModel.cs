using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.ProjectPackager.Publish.Models;

namespace UiPath.Studio.Plugin.Workflow.Publish
{
    /// <summary>
    /// The publish wizard's own view model: one publish context for the current project and the
    /// settings model, shared by the pages added to it in page order. It is valid while every page
    /// is; confirming asks every page before any of them saves.
    /// </summary>
    internal class PublishWizardViewModel : NotifyPropertyChangedImpl, IPublishWizardViewModel
    {
        private readonly List<IBasePublishWizardPageViewModel> _pages = new List<IBasePublishWizardPageViewModel>();

        public PublishWizardViewModel(ProjectPublishSettings model,
            PublishContext.Factory publishContextFactory,
            IProjectLoaderService projectLoaderService,
            ICommandFactory commandFactory)
        {
            var project = projectLoaderService.CurrentProject;
            var runtimeOptions = project?.RuntimeOptions;
            RequiresUserInteraction = runtimeOptions?.RequiresUserInteraction ?? true;
            SupportsPersistence = runtimeOptions?.SupportsPersistence ?? false;

            // Orchestration (persistent) and background (unattended) processes get the warning
            // about interactive activities on the window's info bar.
            var uiSettings = new PublishUiSettings
            {
                ShowInteractiveActivitiesWarning = SupportsPersistence || !RequiresUserInteraction
            };

            PublishContext = publishContextFactory(project, model, uiSettings);

            // Created before any page: every page gets this one command.
            ClearHistoryCommand = commandFactory.CreateCommand(ClearHistory);
        }

        public ICommand ClearHistoryCommand { get; }

        public bool IsValid => _pages.All(page => page.IsValid);

        public IPublishContext PublishContext { get; }

        public string PublishWindowTitle => LocalizationResources.strings.PublishButton_Label;

        /// <summary>The project's runtime option; a project that has none needs a user.</summary>
        public bool RequiresUserInteraction { get; }

        /// <summary>The project's runtime option.</summary>
        public bool SupportsPersistence { get; }

        public void AddWizardPageViewModel(IBasePublishWizardPageViewModel wizardPageViewModel)
        {
            _pages.Add(wizardPageViewModel);

            // A page's validity change is the wizard's too.
            if (wizardPageViewModel is INotifyPropertyChanged notifyingPage)
            {
                notifyingPage.PropertyChanged += Page_PropertyChanged;
            }

            OnPropertyChanged(nameof(IsValid));
        }

        /// <summary>
        /// Initializes the pages one after the other, in page order.
        /// </summary>
        public async Task InitializeAsync()
        {
            foreach (var page in _pages)
            {
                await page.InitializeAsync();
            }
        }

        /// <summary>
        /// Stops at the first page that refuses, with nothing saved; else every page saves, in page
        /// order.
        /// </summary>
        public bool ConfirmPublish()
        {
            if (!_pages.All(page => page.CanSave()))
            {
                return false;
            }

            foreach (var page in _pages)
            {
                page.Save();
            }

            return true;
        }

        private void ClearHistory()
        {
            foreach (var page in _pages)
            {
                page.ClearHistory();
            }
        }

        private void Page_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IBasePublishWizardPageViewModel.IsValid))
            {
                OnPropertyChanged(nameof(IsValid));
            }
        }
    }
}
