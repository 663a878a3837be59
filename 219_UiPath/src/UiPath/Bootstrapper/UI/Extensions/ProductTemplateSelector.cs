/*
 * Picks a data template by view-model type: Orchestrator and Studio product view models get their
 * own templates, and any other item gets ProductTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using WellaVan.UI.ViewModels;
using WellaVan.UI.ViewModels.Orchestrator;

namespace UiPath.Bootstrapper.UI.Extensions
{
    public class ProductTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ProductTemplate
        {
            get;
            set;
        }

        public DataTemplate OrchestratorProductTemplate
        {
            get;
            set;
        }
        public DataTemplate StudioProductTemplate
        {
            get;
            set;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Cases are tried in order and the first match wins; a null item matches no type
            // pattern and falls to default.
            switch (item)
            {
                case OrchestratorProductViewModel orchestratorProductViewModel:
                    return OrchestratorProductTemplate;
                case StudioProductViewModel studioProductViewModel:
                    return StudioProductTemplate;
                default:
                    return ProductTemplate;
            }
        }

    }
}
