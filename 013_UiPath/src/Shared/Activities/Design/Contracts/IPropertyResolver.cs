/*
 * Declares lookup of an IModelPropertyResolver by property type.
 */
namespace UiPath.Shared.Activities.Design.Contracts
{
    internal interface IPropertyResolver
    {
        IModelPropertyResolver Get(Type propertyType);
    }
}
