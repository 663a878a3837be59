/*
 * Data shapes exchanged with the workflow plugin: open designers, their activities and properties,
 * editors, popup and nested menus, toolbox categories, activity lists, the data manager tree and
 * the outcome of a project run. Every type derives from MarshalByRefObject, directly or through
 * PropertyDescription, so across an AppDomain boundary an instance is reached through a proxy
 * rather than copied. Several shapes nest. A data manager holds categories, categories hold items,
 * and items hold menu items. Menus and common scenarios nest further through their own Children
 * arrays.
 */
using System;
using System.Diagnostics.CodeAnalysis;


namespace UiPath.Automation.Plugin.Workflow.Satellite.Models
{
    public class ProjectRunDescription : MarshalByRefObject
    {
        public string ErrorMessage { get; set; }

        public string ErrorDetails { get; set; }
    }
    
    [ExcludeFromCodeCoverage]
    public class ActivityInstanceDescription : MarshalByRefObject
    {
        public string Name { get; set; }

        public string Type { get; set; }

        /// <summary>
        /// The business clients send this as the activityId or parentId route segment, and
        /// GetActivityByName callers get it from the activity list.
        /// </summary>
        public string Id { get; set; }

        public string ParentId { get; set; }

        public PropertyInstanceDescription[] Properties { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public class CommonScenarioDescription : MarshalByRefObject
    {
        public string Label { get; set; }

        public CommonScenarioDescription[] Children { get; set; }
    }

    public class CategoryDescription : MarshalByRefObject
    {
        public string Name { get; set; }

        public string FilterString { get; set; }
    }

    public class ActivityListItemDescription : MarshalByRefObject
    {
        public string Name { get; set; }

        public string Category { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public class DataManagerCategoryItemDescription : MarshalByRefObject, IDataManagerItemDescription
    {
        public int Index { get; set; }
        public string Label { get; set; }
        public string Tooltip { get; set; }
        public DataManagerItemDescription[] Items { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public class DataManagerDescription : MarshalByRefObject
    {
        public DataManagerItemDescription Workspace { get; set; }
        public DataManagerCategoryItemDescription Resources { get; set; }
        public DataManagerCategoryItemDescription SavedValues { get; set; }
        public DataManagerCategoryItemDescription Variables { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public class DataManagerItemDescription : MarshalByRefObject, IDataManagerItemDescription
    {
        public int Index { get; set; }
        public string Label { get; set; }
        public string Tooltip { get; set; }
        public DataManagerMenuItemDescription[] MenuItems { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public class DataManagerMenuItemDescription : MarshalByRefObject, IDataManagerItemDescription
    {
        public int Index { get; set; }
        public string Label { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public class DesignerDescription : MarshalByRefObject
    {
        /// <summary>
        /// The simple clients send this as the workflowId or id route segment whenever a call
        /// targets this designer.
        /// </summary>
        public string Id { get; set; }
        public string Path { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public class EditorDescription : MarshalByRefObject
    {
        /// <summary>
        /// GetEditor returns the first editor whose TargetProperty equals the requested name under
        /// a case-sensitive invariant-culture comparison.
        /// </summary>
        public string TargetProperty { get; set; }

        public string CurrentValue { get; set; }

        /// <summary>
        /// Sent as the editorIndex route segment when a decorator menu is inspected or activated.
        /// </summary>
        public int Index { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public class NestedMenuItemDescription : MarshalByRefObject
    {
        public string Label { get; set; }
        public string Key { get; set; }
        /// <summary>
        /// Sent as the decoratorMenuItemIndex route segment when this item is activated.
        /// </summary>
        public int Index { get; set; }

        public bool IsSeparator { get; set; }

        public bool IsEnabled { get; set; }

        public NestedMenuItemDescription[] Children { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public class PopupMenuDescription : MarshalByRefObject
    {
        public NestedMenuItemDescription[] MenuItems { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public class PropertyDescription : MarshalByRefObject
    {
        public string Name { get; set; }

        public string TypeName { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public class PropertyInstanceDescription : PropertyDescription
    {
        public string CurrentValue { get; set; }
    }
}
