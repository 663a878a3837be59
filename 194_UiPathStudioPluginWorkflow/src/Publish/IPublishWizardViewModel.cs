using System.Threading.Tasks;
using System.Windows.Input;

namespace UiPath.Studio.Plugin.Workflow.Publish
{
    /// <summary>
    /// Top-level view model of the publish wizard; it collects the pages added to it.
    /// </summary>
    internal interface IPublishWizardViewModel
    {
        ICommand ClearHistoryCommand { get; }

        bool IsValid { get; }

        IPublishContext PublishContext { get; }

        string PublishWindowTitle { get; }

        /// <remarks>
        ///     Some publish providers don't require user interaction,
        ///     they can bypass the step when needed from Execute()
        /// </remarks>
        bool RequiresUserInteraction { get; }

        /// <remarks>
        ///     Not all wizards support recovering from a failed event
        /// </remarks>
        bool SupportsPersistence { get; }

        void AddWizardPageViewModel(IBasePublishWizardPageViewModel wizardPageViewModel);

        Task InitializeAsync();
        
        /// <summary>
        /// Returns false when the user does not confirm the publish.
        /// </summary>
        bool ConfirmPublish();
    }
}
