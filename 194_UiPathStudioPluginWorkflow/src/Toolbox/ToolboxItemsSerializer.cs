/*
 * Converts toolbox category trees to and from XML: Deserialize reads a list of Category elements
 * into CategoryModel trees, and Serialize writes one CategoryModel as a single-entry list of the
 * same shape. The nested CategoryInfo and ActivityInfo types define the XML contract, so only
 * display names and class names survive a round trip. The sorted flag chooses the child collection
 * factory for every category built, at every depth.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UiPath.Studio.Plugin.Workflow.Utilities;

namespace UiPath.Studio.Plugin.Workflow.Toolbox
{
    public static class ToolboxItemsSerializer
    {
        public const String MissingClassName = "MissingClassName";

        public static IEnumerable<CategoryModel> Deserialize(TextReader reader, Boolean sortedCategoryModel = true)
        {
            var xmlSerializer = new XmlSerializer(typeof(List<CategoryInfo>));
            var result = xmlSerializer.Deserialize(reader) as List<CategoryInfo>;
            var  model = new List<CategoryModel>();
            foreach (var info in result)
            {
                model.Add(ToCategoryModel(info, sortedCategoryModel));
            }
            return model;
        }

        public static void Serialize(TextWriter writer, CategoryModel model)
        {
            var category = ToCategoryInfo(model);
            var serializer = new XmlSerializer(typeof(List<CategoryInfo>));
            // Wrapping the single category in a list gives the same root shape that Deserialize
            // reads, so the output can be loaded back.
            serializer.Serialize(writer, new List<CategoryInfo>() { category });
        }

        static CategoryInfo ToCategoryInfo(CategoryModel category)
        {
            var result = new CategoryInfo
            {
                DisplayName = category.Name,
                Subcategories = new List<CategoryInfo>(),
                Activities = new List<ActivityInfo>()
            };
            foreach (var child in category.Children)
            {
                // Any child that is not an ActivityModel is treated as a subcategory and converted
                // recursively.
                if (child is ActivityModel)
                {
                    result.Activities.Add(ToActivityInfo(child as ActivityModel));
                }
                else
                {
                    result.Subcategories.Add(ToCategoryInfo(child as CategoryModel));
                }
            }
            return result;
        }

        static ActivityInfo ToActivityInfo(ActivityModel activity)
        {
            return new ActivityInfo
            {
                DisplayName = activity.Name,
                ClassName = activity.ClassName
            };
        }

        static ActivityModel ToActivityModel(ActivityInfo infoActivity)
        {
            // Name falls back from DisplayName to a name derived from ClassName and finally to a
            // new GUID string; a missing ClassName becomes MissingClassName before the
            // namespace-qualified form is built.
            return new ActivityModel
            {
                Name = infoActivity.DisplayName ?? ActivityModelHelper.Name(infoActivity.ClassName) ?? Guid.NewGuid().ToString(),
                ClassName = ActivityModelHelper.NameWithNamespace(infoActivity.ClassName ?? MissingClassName)
            };
        }

        static CategoryModel ToCategoryModel(CategoryInfo info, Boolean sortedCategoryModel = true)
        {
            // A null entry yields null instead of throwing.
            if (info == null)
            {
                return null;
            }

            // Both factories are chosen by the same flag, which is passed down to every
            // subcategory.
            var category = sortedCategoryModel ?
                                new CategoryModel(info.DisplayName, new SortedUniqueCategoryModelCollectionFactory()) :
                                new CategoryModel(info.DisplayName, new UnsortedCategoryModelCollectionFactory());

            foreach (var subcategory in info.Subcategories)
            {
                var subModel = ToCategoryModel(subcategory, sortedCategoryModel);
                category.AddChild(subModel);
            }

            // Subcategories are added before activities, which shows in the result only when the
            // child collection keeps insertion order.
            foreach (var activityInfo in info.Activities)
            {
                var model = ToActivityModel(activityInfo);
                category.AddChild(model);
            }
            return category;
        }

        /// <summary>
        /// XML shape of one activity, written as DisplayName and ClassName attributes.
        /// </summary>
        [XmlType("Activity")]
        public sealed class ActivityInfo
        {
            [XmlAttribute("DisplayName")]
            public String DisplayName { get; set; }
            [XmlAttribute("ClassName")]
            public String ClassName { get; set; }
        }
        /// <summary>
        /// XML shape of a category: a DisplayName attribute with Activities and Subcategories
        /// wrapper elements, nesting recursively.
        /// </summary>
        [XmlType("Category")]
        public sealed class CategoryInfo
        {
            [XmlArray("Activities")]
            public List<ActivityInfo> Activities { get; set; }
            [XmlAttribute("DisplayName")]
            public String DisplayName { get; set; }
            [XmlArray("Subcategories")]
            public List<CategoryInfo> Subcategories { get; set; }
        }
    }
}
