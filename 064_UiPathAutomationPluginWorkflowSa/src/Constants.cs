/*
 * Route templates for the workflow plugin's inspection and activation endpoints. They fall into
 * three groups under BaseUri, BusinessBaseUri and StudoProBaseUri. Every path is written out in
 * full rather than built from those bases, so changing a base leaves the longer paths unchanged.
 */
namespace UiPath.Automation.Plugin.Workflow.Satellite
{
    public static class Constants
    {
        public const string BaseUri = "/plugin.workflow";

        public const string InspectOpenWorkflowsUri = "/plugin.workflow/inspect/workflows";

        /// <summary>
        /// A trailing ? marks a segment as optional. Here the workflow id may be omitted.
        /// </summary>
        public const string InspectWorkflowUri = "/plugin.workflow/inspect/workflow/{id?}";

        public const string BusinessBaseUri = "/plugin.workflow/business";

        /// <summary>
        /// The :int suffix restricts editorIndex to integer values. Because workflowId is optional
        /// while later segments are required, the segment order matters.
        /// </summary>
        public const string GetDecoratorMenuItemsUri = "/plugin.workflow/business/inspect/decorator/{workflowId?}/{activityId}/{editorIndex:int}";

        /// <summary>
        /// This route uses the same segments as GetDecoratorMenuItemsUri, plus an integer
        /// decoratorMenuItemIndex that picks one item from that menu.
        /// </summary>
        public const string GetActivateDecoratorMenuItemsUri = "/plugin.workflow/business/activate/decorator/{workflowId?}/{activityId}/{editorIndex:int}/{decoratorMenuItemIndex:int}";

        public const string GetEditorsUri = "/plugin.workflow/business/inspect/editors/{workflowId?}/{activityId}";

        /// <summary>
        /// Unlike the neighbouring routes, workflowId is required here, and index must be an
        /// integer.
        /// </summary>
        public const string GetCommonScenariosUri = "/plugin.workflow/business/inspect/commonscenarios/{workflowId}/{parentId}/{index:int}";

        public const string GetDataManagerUri = "/plugin.workflow/business/inspect/datamanager/{workflowId}";

        public const string GetToolboxCategories =
            "/plugin.workflow/business/inspect/categories";

        public const string GetActivityListByCategory =
            "/plugin.workflow/business/inspect/activities/category/{category?}";

        public const string GetActivityListByTextFilter =
            "/plugin.workflow/business/inspect/activities/filter/{textFilter?}";

        public const string StudoProBaseUri = "/plugin.workflow/studio-pro";

        public const string GetProjectModelItem = "/plugin.workflow/studio-pro/inspect/project-model";
    }
}
