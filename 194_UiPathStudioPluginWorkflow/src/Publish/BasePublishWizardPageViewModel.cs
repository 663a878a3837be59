/*
 * Base for the publish wizard's page view models. Each page takes the shared publish context and
 * exposes that context's settings model and validator, together with a clear-history command. It
 * also keeps command and shortcut services for its subclasses. InitializeAsync, CanSave, Save and
 * ClearHistory default to no-ops or success, so a page overrides only the steps it needs.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.Wizards;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.ProjectPackager.Publish.Models;
using UiPath.Studio.App.Publish.Services;
using UiPath.Studio.App.Validation;

namespace UiPath.Studio.Plugin.Workflow.Publish
{
    internal abstract class BasePublishWizardPageViewModel : BaseWizardPageModel, IBasePublishWizardPageViewModel, System.IDisposable
    {
        protected readonly ICommandFactory _commandFactory;
        protected readonly IShortcutService _shortcutService;
        public IPublishContext PublishContext { get; }
        public ICommand ClearHistoryCommand { get; }
        public ProjectPublishSettings Model { get; }
        public PublishSettingsValidator Validator { get; }
        /// <summary>
        /// True only when the settings' output type is Library. It reads Model on each access, so
        /// it follows later edits to the settings.
        /// </summary>
        public bool IsLibraryProjectType => Model.PublishOutputType == Studio.Contracts.Publish.PublishOutputType.Library;

        protected BasePublishWizardPageViewModel(IPublishContext publishContext, ICommand clearHistoryCommand, 
            ICommandFactory commandFactory, IShortcutService shortcutService)
        {
            _commandFactory = commandFactory;
            _shortcutService = shortcutService;
            PublishContext = publishContext;
            // Model and Validator are read from the context once. The context exposes them
            // get-only, so every page built on one context works against the same settings and
            // validator.
            Model = PublishContext.Model;
            Validator = PublishContext.Validator;
            ClearHistoryCommand = clearHistoryCommand;
        }

        public virtual Task InitializeAsync() => Task.CompletedTask;

        public virtual bool CanSave() => true;
        public virtual void ClearHistory() { }

        public virtual void Save() { }

        public void Dispose()
        {
            // Subclasses put their cleanup in Dispose(bool) rather than overriding this method.
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Pages that hold disposable state (the signing page's password) release it here.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }
    }
}
