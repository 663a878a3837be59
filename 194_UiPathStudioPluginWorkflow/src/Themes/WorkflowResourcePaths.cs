using UiPath.Studio.App.Activity;

namespace UiPath.Studio.Plugin.Workflow.Themes
{
    /// <summary>
    /// The resource dictionaries of the workflow designer that the workflow domain merges into its
    /// application: the expression editor's, the business profile's, and the designer template of
    /// each profile (with a default one).
    /// </summary>
    public static class WorkflowResourcePaths
    {
        public static string ExpressionEditorResourcesUri => ThemeResources.PackUri("Themes/ExpressionEditorResources.xaml");

        public static string BusinessResourcesUri => ThemeResources.PackUri("ExpressionEditor/ExpressionTextBoxEnhancements/Resources/BusinessTextBoxViewResources.xaml");

        /// <summary>{0}: the profile's key.</summary>
        public static string WorkflowElementDesignerUriFormat => ThemeResources.PackUri("Themes/{0}/WorkflowElementDesigner.xaml");

        public static string DefaultWorkflowElementDesignerUriFormat => ThemeResources.PackUri("Themes/WorkflowElementDesigner.xaml");
    }
}
