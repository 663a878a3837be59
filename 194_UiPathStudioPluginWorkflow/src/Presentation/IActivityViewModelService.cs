/*
 * Service contract for activity design metadata. It processes regular and system activity
 * assemblies into an ActivitiesContext. It also answers per-type queries for metadata, factories
 * and their required values, icons, colors, ordered categories, and the view model and factory
 * types resolved for an activity. GetResourceManager hands back the IResourceManager that maps
 * names to strings for a given ActivityInformation.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Media;
using UiPath.Studio.Plugin.Workflow.Project.Models;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;
using Designer.BackEnd;

namespace UiPath.Studio.Plugin.Workflow.Presentation
{
    public interface IActivityViewModelService
    {
        void ProcessActivities(ActivitiesContext context, Assembly activitiesAssembly, Assembly resourcesAssembly, ActivitiesAssemblyInformation activitiesAssemblyInformation);
        void ProcessSystemActivities(ActivitiesContext context, Assembly activitiesAssembly, Assembly resourcesAssembly, ActivitiesAssemblyInformation activitiesAssemblyInformation);
        ActivityInformation GetActivityMetadata(Type activityType);
        // CreateViewModel(ModelItem) returned part 072's DesignPropertiesBaseViewModel (net10.0 only, not referenceable
        // from this .NET Framework build); nothing here calls it, so the interface goes without it.
        IResourceManager GetResourceManager(ActivityInformation activityInformation);
        IActivityFactory GetFactoryForActivityType(Type activityType, Activity parent);
        /// <summary>
        /// Works on an IActivityFactory such as the one GetFactoryForActivityType returns.
        /// </summary>
        List<object> GetRequiredValuesForActivity(IActivityFactory factoryInstance);
        DrawingImage GetIcon(Type activityType);
        DrawingImage GetIconByActivityTypeAndKey(Type activityType, string key);
        string GetColor(Type activityType);
        List<string> GetOrderedCategories(Type activityType);
        Type ResolveViewModelType(Type activityType);
        Type ResolveFactoryType(Type activityType);
    }
}
