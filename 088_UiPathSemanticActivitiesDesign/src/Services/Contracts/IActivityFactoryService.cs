/*
 * Contract that template factories use to create activity instances of a given type.
 */
using System.Activities;

namespace UiPath.Semantic.Activities.Design.Services.Contracts
{
    internal interface IActivityFactoryService
    {
        T Create<T>() where T : Activity, new();
    }
}
