/*
 * Studio template factories ignore the drop target and clipboard data, and build each activity
 * through the shared activity factory service from the resolver.
 */
using System.Activities;
using System.Activities.Presentation;
using System.Windows;
using UiPath.Semantic.Activities.Design.Services.Contracts;

namespace UiPath.Semantic.Activities.Design.Configuration
{
    public abstract class ActivityBaseFactory<T> : IActivityTemplateFactory<T> where T : Activity, new()
    {
        public T Create(DependencyObject target, IDataObject dataObject)
        {
            return SemanticServiceResolver.Get<IActivityFactoryService>().Create<T>();
        }
    }
}
