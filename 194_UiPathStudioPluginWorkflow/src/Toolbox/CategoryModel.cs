/*
 * Defines the category nodes of the toolbox tree and the factories that decide how their children
 * are stored, plus an attribute that carries a key and value pair.
 */
using System;
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Toolbox
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = true)]
    internal sealed class MetadataInfoAttribute : Attribute
    {
        /// <summary>
        /// TypeId joins key and value so instances with different pairs can share one target, as
        /// AllowMultiple allows; e.g. Key "a" and Value "b" give "a+b".
        /// </summary>
        public override object TypeId
        {
            get
            {
                return Key + "+" + Value;
            }
        }

        public string Key { get; set; }

        public string Value { get; set; }
    }

    public class CategoryModel : ToolboxItemModel
    {
        public CategoryModel(string displayName, ICategoryModelCollectionFactory collectionFactory = null)
        {
            // By default children go into a SortedSet with ToolboxItemComparer, so they stay
            // ordered and items the comparer rates equal are kept once; the unsorted factory keeps
            // insertion order and duplicates.
            collectionFactory = collectionFactory ?? new SortedUniqueCategoryModelCollectionFactory();
            Name = displayName;
            _children = collectionFactory.Create();
        }
    }

    public sealed class SortedUniqueCategoryModelCollectionFactory : ICategoryModelCollectionFactory
    {
        public ICollection<ToolboxItemModel> Create()
        {
            return new SortedSet<ToolboxItemModel>(new ToolboxItemComparer());
        }
    }

    public sealed class UnsortedCategoryModelCollectionFactory : ICategoryModelCollectionFactory
    {
        public ICollection<ToolboxItemModel> Create()
        {
            return new List<ToolboxItemModel>();
        }
    }
}
