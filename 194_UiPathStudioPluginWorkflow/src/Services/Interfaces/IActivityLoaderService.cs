/*
 * Contract for loading activity models and answering lookups over them. It resolves types by name
 * or assembly-qualified name and gives class names, metadata, type information, XAML types and the
 * model for a type. LoadActivitiesAsync and WaitRegistrationAsync are the awaitable steps, and
 * ActivitiesChanged hands the new collection to subscribers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xaml;
using System.Xaml.Schema;
using UiPath.Studio.Plugin.Workflow.Toolbox;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    public interface IActivityLoaderService
    {
        IReadOnlyCollection<ActivityModel> GetActivities();
        
        Task LoadActivitiesAsync();

        Task WaitRegistrationAsync();
        
        Type GetActivityType(string activityTypeName);

        Type GetActivityTypeFromAssemblyQualifiedName(string activityAssemblyQualifiedName);

        string GetActivityClassName(Type type);

        bool HasCompatibleActivities(string activityDataId);

        event EventHandler<IReadOnlyCollection<ActivityModel>> ActivitiesChanged;

        IActivityTypeInformation GetActivityTypeInformation(Type workflowType);

        ActivityInformation GetActivityMetadata(Type type);
        
        /// <summary>
        /// The three arguments match the parts a XamlTypeName carries: namespace, name and generic
        /// type arguments.
        /// </summary>
        XamlType GetXamlType(string namespaceName, string localName, IEnumerable<XamlTypeName> typeArguments);

        ActivityModel SearchForActivityModel(Type activityType);
    }
}
