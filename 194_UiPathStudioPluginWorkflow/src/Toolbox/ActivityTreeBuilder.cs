/*
 * Builds the toolbox category tree from a flat set of activities. Each tree starts from a root
 * deserialized from the embedded ToolboxActivities resource and renamed to the caller's label.
 * Every activity that passes the filter is placed under optional package and category nodes, which
 * are created on demand and reused by name, so activities sharing a package or path end up under
 * one node. AddActivityToTree is public so callers can also insert single activities into an
 * existing tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UiPath.Shared.TypeHelpers;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Properties;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Workflow;

namespace UiPath.Studio.Plugin.Workflow.Toolbox
{
    internal static class ActivityTreeBuilder
    {
        public static CategoryModel GenerateDefaultTree(IEnumerable<ActivityModel> activities, Func<ActivityModel, bool> includeCondition, bool groupByPackages = false, bool showCategories = false)
        {
            return GenerateTree(strings.ActivitiesToolWindow_InstalledNode, activities, includeCondition, groupByPackages, showCategories);
        }

        public static CategoryModel GenerateTree(string name, IEnumerable<ActivityModel> activities, Func<ActivityModel, bool> includeCondition, bool groupByPackages = false, bool showCategories = false)
        {
            return CategoryModelFromActivities(activities, name,
                am => includeCondition.Invoke(am),
                groupByPackages,
                showCategories);
        }

        public static CategoryModel GenerateBusinessTree(IEnumerable<ActivityModel> activities, bool groupByPackages = false, bool showCategories = false)
        {
            // The business tree keeps every activity it is given; any filtering has to happen
            // before the call.
            return CategoryModelFromActivities(activities, strings.ActivitiesToolWindow_BusinessNode,
                a => true,
                groupByPackages,
                showCategories);
        }

        private static CategoryModel CategoryModelFromActivities(IEnumerable<ActivityModel> activities, string label, Func<ActivityModel, bool> includeCondition, bool groupByPackages = false, bool showCategories = false)
        {
            Argument.IsNotNull(nameof(activities), activities);
            // Single requires the resource to yield exactly one root; the resource is read again
            // on each call, so trees from separate calls share no nodes.
            var root = GetDefaultStructure().Single();
            root.Name = label;
            // The filter is lazy: the condition runs once per activity as the loop walks the
            // sequence.
            var currentActivities = activities.Where(am => includeCondition.Invoke(am));
            foreach(var currentActivity in currentActivities)
            {
                AddActivityToTree(root, currentActivity, groupByPackages, showCategories);
            }
            return root;
        }

        public static void AddActivityToTree(CategoryModel root, ActivityModel activity, bool groupByPackages = false, bool showCategories = false)
        {
            // podium is the node the activity will hang under, and it moves one level down per
            // package or category step, package first; e.g. package "Excel" with path "App.Cells"
            // gives root > Excel > App > Cells > activity.
            CategoryModel podium = root;
            if (groupByPackages)
            {
                podium = AddPackageCategoryModel(activity, podium);
            }

            if (showCategories)
            {
                var categoryPath = GenerateActivityCategoriesPath(activity);
                while (categoryPath.Count > 0)
                {
                    string categoryKey = categoryPath.Dequeue();
                    podium = AddCategoryModel(categoryKey, podium);
                }
            }

            podium.AddChild(activity);
        }

        private static CategoryModel AddCategoryModel(string categoryName, CategoryModel currentNode)
        {
            // Only a category node with exactly this name is reused; an item of another kind with
            // the same name does not stop a new category from being added.
            var subCategory = currentNode.Children.FirstOrDefault(m => m is CategoryModel && m.Name == categoryName) as CategoryModel;
            if (subCategory == null)
            {
                subCategory = new CategoryModel(categoryName);
                currentNode.AddChild(subCategory);
            }
            return subCategory;
        }

        private static CategoryModel AddPackageCategoryModel(ActivityModel activity, CategoryModel currentNode)
        {
            var name = activity.PackageDisplayNameOrDefault;

            // Nodes are matched by display name, falling back to package name, so two packages
            // with the same display name share one node, and that node keeps the first activity's
            // ActivityModel.
            var subCategory = currentNode.Children.FirstOrDefault(m => m is PackageCategoryModel && m.Name == name) as CategoryModel;
            if (subCategory == null)
            {
                subCategory = new PackageCategoryModel(activity);
                currentNode.AddChild(subCategory);
            }
            return subCategory;
        }

        private static IEnumerable<CategoryModel> GetDefaultStructure()
        {
            using (StringReader reader = new StringReader(Properties.Resources.ToolboxActivities))
            {
                return ToolboxItemsSerializer.Deserialize(reader, true);
            }
        }

        private static Queue<string> GenerateActivityCategoriesPath(ActivityModel activityModel)
        {
            var activityPath = activityModel.CategoryPath;
            // Fallback order: the activity's own CategoryPath, then the default metadata lookup by
            // class name, then namespace, assembly name or class name.
            if (string.IsNullOrEmpty(activityPath))
            {
                UiPath.Studio.Workflow.ActivitiesMetadata.DefaultActivitiesMetadata.TryGetPathForClassName(activityModel.ClassName, out activityPath);
            }

            if (string.IsNullOrEmpty(activityPath))
            {
                activityPath = activityModel.NamespaceString ?? activityModel.AssemblyName ?? activityModel.ClassName ?? string.Empty;
            }
            
            // Underscores become spaces and dots separate levels; e.g. "App_Integration.Excel"
            // gives the queue "App Integration", "Excel". An empty path yields one category with
            // an empty name.
            return new Queue<string>(activityPath.Replace("_", " ").Split('.'));
        }
    }
}
