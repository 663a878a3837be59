/*
 * Route templates for the workflow plugin: inspecting open workflows and serving business-level
 * editor, decorator, toolbox and data-manager queries. The braces use route-template syntax, where
 * "?" marks an optional segment and ":int" requires an integer. Callers fill these placeholders
 * before sending a request.
 */
namespace UiPath.Automation.Plugin.Workflow.Satellite
{
    public static class Constants
    {
        public const string BaseUri = "/plugin.workflow";

        // Workflow Inspection
        public const string InspectOpenWorkflowsUri = BaseUri + "/inspect/workflows";
        /// <summary>
        /// With id omitted, the path ends at "/inspect/workflow".
        /// </summary>
        public const string InspectWorkflowUri = BaseUri + "/inspect/workflow/{id?}";


        // Business Logic
        public const string BusinessBaseUri = BaseUri + "/business";

        /// <summary>
        /// An optional segment is followed by required ones here, so workflowId can only be left
        /// out if the template text is rewritten.
        /// </summary>
        public const string GetDecoratorMenuItemsUri = BusinessBaseUri + "/inspect/decorator/{workflowId?}/{activityId}/{editorIndex:int}";
        public const string GetActivateDecoratorMenuItemsUri = BusinessBaseUri + "/activate/decorator/{workflowId?}/{activityId}/{editorIndex:int}/{decoratorMenuItemIndex:int}";
        public const string GetEditorsUri = BusinessBaseUri + "/inspect/editors/{workflowId?}/{activityId}";
        public const string GetCommonScenariosUri = BusinessBaseUri + "/inspect/commonscenarios/{workflowId}/{parentId}/{index:int}";
        public const string GetDataManagerUri = BusinessBaseUri + "/inspect/datamanager/{workflowId}";

        /// <summary>
        /// These three names lack the "Uri" suffix but are route paths like the rest.
        /// </summary>
        public const string GetToolboxCategories = BusinessBaseUri + "/inspect/categories";
        public const string GetActivityListByCategory = BusinessBaseUri + "/inspect/activities/category/{category?}";
        public const string GetActivityListByTextFilter = BusinessBaseUri + "/inspect/activities/filter/{textFilter?}";
    }
}
