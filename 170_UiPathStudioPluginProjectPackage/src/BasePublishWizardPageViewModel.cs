using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.Wizards;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.ProjectPackager.Publish.Models;

namespace UiPath.Studio.Plugin.ProjectPackager.Publish.ViewModels
{
    /// <summary>
    /// Shared state of a publish run.
    /// </summary>
    internal interface IPublishContext
    {
        ProjectPublishSettings Model { get; }
    }

    /// <summary>
    /// One page of the publish wizard; it shares the publish context with the other pages.
    /// </summary>
    internal interface IBasePublishWizardPageViewModel : IWizardPageModel
    {
        Task InitializeAsync();

        bool IsValid { get; }

        IPublishContext PublishContext { get; }

        /// <summary>
        /// Save is meant to run only after CanSave returns true.
        /// </summary>
        bool CanSave();

        void ClearHistory();

        void Save();
    }

    /// <summary>
    /// The model is taken from the context once, so every page fills the same settings.
    /// </summary>
    internal abstract class BasePublishWizardPageViewModel : BaseWizardPageModel, IBasePublishWizardPageViewModel
    {
        protected readonly ICommandFactory _commandFactory;
        protected readonly IShortcutService _shortcutService;

        protected BasePublishWizardPageViewModel(IPublishContext publishContext, ICommand clearHistoryCommand,
            ICommandFactory commandFactory, IShortcutService shortcutService)
        {
            _commandFactory = commandFactory;
            _shortcutService = shortcutService;
            PublishContext = publishContext;
            Model = publishContext.Model;
            ClearHistoryCommand = clearHistoryCommand;
        }

        public IPublishContext PublishContext { get; }

        public ICommand ClearHistoryCommand { get; }

        public ProjectPublishSettings Model { get; }

        public virtual Task InitializeAsync() => Task.CompletedTask;

        public virtual bool CanSave() => true;

        public virtual void ClearHistory() { }

        public virtual void Save() { }
    }
}
