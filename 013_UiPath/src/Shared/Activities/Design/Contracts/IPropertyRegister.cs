/*
 * Declares registration of an IModelPropertyResolver against a property type.
 */
namespace UiPath.Shared.Activities.Design.Contracts
{
    internal interface IPropertyRegister
    {
        void Register(Type propertyType, IModelPropertyResolver resolver);
    }
}
