/*
 * Associates a property type with the resolver that decides its enabled state.
 */
using System;

namespace UiPath.Shared.Activities.Design.Contracts
{
    internal interface IPropertyRegister
    {
        void Register(Type propertyType, IModelPropertyResolver resolver);
    }
}
