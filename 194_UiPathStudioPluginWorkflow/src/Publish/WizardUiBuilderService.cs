/*
 * Fills the publish settings window with wizard pages chosen by the output type in the publish
 * settings. One wizard view model is created from the settings. For each page, a view model is
 * made from that wizard's publish context and clear-history command, registered with the wizard,
 * and paired with a page resolved from the service resolver. Once all pages exist, the wizard view
 * model becomes the window's data context, the pages are added to the wizard, and the wizard view
 * model is initialized last.
 */
using ActiproSoftware.Windows.Controls.Wizard;
using System;
using System.Collections.Generic;
using System.Windows.Automation;
using System.Windows.Input;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Publish.ViewModels;
using UiPath.Studio.ProjectPackager.Publish.Models;
using UiPath.Studio.Plugin.Workflow.Publish.Services;

namespace UiPath.Studio.Plugin.Workflow.Publish
{
    internal class WizardUiBuilderService : IWizardUiBuilderService
    {
        /// <summary>
        /// Each page factory takes the wizard's shared publish context and its clear-history
        /// command.
        /// </summary>
        private readonly Func<IPublishContext, ICommand, ICertificateSigningViewModel> _certificateSigningViewModelFactory;
        private readonly Func<IPublishContext, ICommand, IPackagePropertiesViewModel> _packagePropertiesViewModelFactory;
        private readonly Func<IPublishContext, ICommand, IPublishOptionsViewModel> _publishOptionsViewModelFactory;
        private readonly Func<IPublishContext, ICommand, ITemplateInfoViewModel> _templateInfoViewModelFactory;
        private readonly Func<IPublishContext, ICommand, IPublishObjectBrowserViewModel> _objectBrowserViewModelFactory;
        /// <summary>
        /// Builds the wizard view model that owns the publish context handed to every page factory.
        /// </summary>
        private readonly Func<ProjectPublishSettings, IPublishWizardViewModel> _publishWizardViewModelFactory;
        private readonly IServiceResolver _serviceResolver;

        public WizardUiBuilderService(IServiceResolver serviceResolver,
            Func<ProjectPublishSettings, IPublishWizardViewModel> publishWizardViewModelFactory,
            Func<IPublishContext, ICommand, ICertificateSigningViewModel> certificateSigningViewModelFactory,
            Func<IPublishContext, ICommand, IPackagePropertiesViewModel> packagePropertiesViewModelFactory,
            Func<IPublishContext, ICommand, IPublishOptionsViewModel> publishOptionsViewModelFactory,
            Func<IPublishContext, ICommand, ITemplateInfoViewModel> templateInfoViewModelFactory,
            Func<IPublishContext, ICommand, IPublishObjectBrowserViewModel> objectBrowserViewModelFactory)
        {
            _serviceResolver = serviceResolver;
            _publishWizardViewModelFactory = publishWizardViewModelFactory;
            _certificateSigningViewModelFactory = certificateSigningViewModelFactory;
            _packagePropertiesViewModelFactory = packagePropertiesViewModelFactory;
            _publishOptionsViewModelFactory = publishOptionsViewModelFactory;
            _templateInfoViewModelFactory = templateInfoViewModelFactory;
            _objectBrowserViewModelFactory = objectBrowserViewModelFactory;
        }

        public async System.Threading.Tasks.Task PopulateWizard(WorkflowPublishSettingsWindow workflowPublishSettingsWindow, ProjectPublishSettings model)
        {
            var wizardViewModel = _publishWizardViewModelFactory(model);
            var wizardPages = new HashSet<WizardPage>();

            // Registers page view models with the wizard in the order the switch calls AddPage.
            void AddPage<TPage>(Func<IPublishContext, ICommand, IBasePublishWizardPageViewModel> viewModelFactory)
                where TPage : WizardPage
            {
                var pageViewModel = viewModelFactory(wizardViewModel.PublishContext, wizardViewModel.ClearHistoryCommand);
                wizardViewModel.AddWizardPageViewModel(pageViewModel);

                var page = _serviceResolver.ResolveType<TPage>();
                // The page's automation id is the view model's side bar title, so UI automation
                // locates pages by that title.
                page.SetValue(AutomationProperties.AutomationIdProperty, pageViewModel.SideBarTitle);

                wizardPages.Add(page);
            }

            // Wraps the package properties factory to flag its view model as a template, while
            // reusing the same page type.
            Func<IPublishContext, ICommand, IBasePublishWizardPageViewModel> configureTemplateProperties = (context, command) =>
            {
                var viewModel = _packagePropertiesViewModelFactory(context, command);
                viewModel.IsTemplate = true;
                return viewModel;
            };

            // Process, library and test automation share three pages. UI automation inserts an
            // object browser page after properties. Templates use the template-flagged properties
            // page followed by a template info page. Any other output type throws before the
            // window is touched.
            switch (model.PublishOutputType)
            {
                case Studio.Contracts.Publish.PublishOutputType.Process:
                case Studio.Contracts.Publish.PublishOutputType.Library:
                case Studio.Contracts.Publish.PublishOutputType.TestAutomation:
                    AddPage<PackagePropertiesPage>(_packagePropertiesViewModelFactory);
                    AddPage<PublishOptionsPage>(_publishOptionsViewModelFactory);
                    AddPage<CertificateSigningPage>(_certificateSigningViewModelFactory);
                    break;
                case Studio.Contracts.Publish.PublishOutputType.UiAutomation:
                    AddPage<PackagePropertiesPage>(_packagePropertiesViewModelFactory);
                    AddPage<ObjectBrowserPage>(_objectBrowserViewModelFactory);
                    AddPage<PublishOptionsPage>(_publishOptionsViewModelFactory);
                    AddPage<CertificateSigningPage>(_certificateSigningViewModelFactory);
                    break;
                case Studio.Contracts.Publish.PublishOutputType.Templates:
                    AddPage<PackagePropertiesPage>(configureTemplateProperties);
                    AddPage<TemplateInfoPage>(_templateInfoViewModelFactory);
                    AddPage<PublishOptionsPage>(_publishOptionsViewModelFactory);
                    AddPage<CertificateSigningPage>(_certificateSigningViewModelFactory);

                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(Studio.Contracts.Publish.PublishOutputType));
            }

            // Every page view model is registered with the wizard by this point, before the window
            // receives its data context and pages.
            workflowPublishSettingsWindow.DataContext = wizardViewModel;
            foreach (var wizardPage in wizardPages)
            {
                workflowPublishSettingsWindow.PublishWizard.Items.Add(wizardPage);
            }

            // Awaited last, after the window holds its data context and all pages.
            await wizardViewModel.InitializeAsync();
        }

    }
}
