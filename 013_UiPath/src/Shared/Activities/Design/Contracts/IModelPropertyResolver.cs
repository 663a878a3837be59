/*
 * Declares a check of whether a property entry is enabled for its parent ModelItem.
 */
using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;

namespace UiPath.Shared.Activities.Design.Contracts
{
    internal interface IModelPropertyResolver
    {
        bool IsEnabled(PropertyEntry property, ModelItem parent);
    }
}
