/*
 * Root tree node for the entities store. Its name and tooltip come from localized strings, it
 * offers an import action label, and it exposes the IEntitiesManager it receives. Its children are
 * entity nodes.
 */
using UiPath.Studio.Entities.Desktop.Installer.Services;
using UiPath.Studio.Orchestrator.Desktop.Common.ViewModels;
using UiPath.Studio.Orchestrator.Desktop.LocalizationResources;

namespace UiPath.Studio.Orchestrator.Desktop.Entities.ViewModels
{
    public sealed class EntitiesStoreViewModel : ResourcesNodeViewModel<EntityNodeViewModel>
    {
        /// <summary>
        /// The factory signature takes only the parent, not the IEntitiesManager that the
        /// constructor also needs.
        /// </summary>
        public delegate EntitiesStoreViewModel Factory(ITreeNodeViewModel parent);

        public EntitiesStoreViewModel(ITreeNodeViewModel parent, IEntitiesManager entitiesManager)
            : base(parent, strings.Folders_Entities)
        {
            EntitiesManager = entitiesManager;
        }

        public IEntitiesManager EntitiesManager { get; }

        public override string ActionLabel => strings.Resources_Import;

        public override string Description => strings.Resources_EntitiesStore;
    }
}
