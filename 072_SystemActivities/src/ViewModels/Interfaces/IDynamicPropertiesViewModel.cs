/*
 * Contract for the view model behind additional dynamic properties. It lists the add-property view
 * models and the current dynamic properties, looks up one view model by Guid, and sets which
 * properties are visible or removes one. By default it reports support and uses the standard
 * button label.
 */
using System.Activities.DesignViewModels;
using System.Activities.ViewModels.DynamicProperties;
using System.Activities.ViewModels.Resources;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace System.Activities.ViewModels.Interfaces
{
    public interface IDynamicPropertiesViewModel
    {
        ValueTask<IEnumerable<AddPropertyViewModel>> GetAddPropertyViewModels();

        ValueTask<ReadOnlyObservableCollection<ReadOnlyDesignProperty>> GetDynamicPropertiesAsync();
        ValueTask<AddPropertyViewModel> GetAddPropertyViewModel(Guid addPropertyViewModelKey);
        ValueTask SetVisibleDynamicPropertiesAsync(IEnumerable<Guid> visiblePropertiesViewModelsIds);
        ValueTask RemoveDynamicPropertiesAsync(Guid visiblePropertiesViewModelsIds);

        /// <summary>
        /// Returns true by default, so an implementer must override it to hide dynamic properties.
        /// </summary>
        bool SupportsDynamicProperties() => true;

        string GetDynamicPropertiesButtonText() => ViewModelResources.AdditionalFieldsDefaultLabel;
    }
}
