/*
 * Root tree node for the entities store. It is titled with the localized Entities folder name,
 * shows an Import action label and holds EntityNodeViewModel children. It also exposes the
 * entities manager it was given.
 */
using UiPath.Studio.Entities.Desktop.Installer.Services;
using UiPath.Studio.Orchestrator.Common.ViewModels;
using UiPath.Studio.Orchestrator.LocalizationResources;

namespace UiPath.Studio.Orchestrator.Entities.ViewModels
{
    public class EntitiesStoreViewModel : ResourcesNodeViewModel<EntityNodeViewModel>
    {
        /// <summary>
        /// Delegate signature that creates a store node from just its parent.
        /// </summary>
        public delegate EntitiesStoreViewModel Factory(ITreeNodeViewModel parent);

        public EntitiesStoreViewModel(ITreeNodeViewModel parent, IEntitiesManager entitiesManager)
            : base(parent, strings.Folders_Entities)
        {
            EntitiesManager = entitiesManager;
        }

        public IEntitiesManager EntitiesManager { get; }

        public override string ActionLabel => strings.Resources_Import;

        /// <summary>
        /// Replaces the base Description, which would otherwise be the node name.
        /// </summary>
        public override string Description => strings.Resources_EntitiesStore;
    }
}
