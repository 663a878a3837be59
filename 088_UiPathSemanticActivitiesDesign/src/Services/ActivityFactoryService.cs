/*
 * Implements IActivityFactoryService by calling each activity type's parameterless constructor, so
 * every Create call returns a fresh instance.
 */
using System.Activities;

using UiPath.Semantic.Activities.Design.Services.Contracts;

namespace UiPath.Semantic.Activities.Design.Services;

internal class ActivityFactoryService : IActivityFactoryService
{
    public T Create<T>() where T: Activity, new()
    {
        return new T();
    }
}
