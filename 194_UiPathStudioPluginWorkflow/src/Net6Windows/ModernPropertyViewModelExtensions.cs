/*
 * Reports whether a modern property view model agrees with a design property on name, visibility,
 * principal flag and type; no other fields are compared.
 */
using UiPath.Studio.Plugin.Workflow.Presentation;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows
{
    public static class ModernPropertyViewModelExtensions
    {
        public static bool MatchesProperty(this ModernPropertyViewModel vm, System.Activities.DesignViewModels.ReadOnlyDesignProperty prop)
        {
            return vm.Name == prop.Name &&
                   vm.IsVisible == prop.IsVisible &&
                   vm.IsPrincipal == prop.IsPrincipal &&
                   vm.Type == prop.Type;
        }
    }
}
