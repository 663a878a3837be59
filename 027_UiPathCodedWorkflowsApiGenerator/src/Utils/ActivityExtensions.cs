/*
 * Wraps an activity in a DynamicActivity. It marks the activity's expressions as C#, loads the
 * template workflow XAML from WorkflowXamlUtils without compiling expressions, and makes the
 * loaded root's implementation return the given activity.
 */
using System.Activities;
using System.Activities.Presentation.Expressions;
using System.Activities.XamlIntegration;
using System.Text;
using System.Xaml;

namespace UiPath.CodedWorkflowsApiGenerator.Utils;

public static class ActivityExtensions
{
    public static DynamicActivity BuildActivity(this Activity activityInstance)
    {
        ExpressionActivityEditor.SetExpressionActivityEditor(activityInstance, "C#");

        using var xamlMemoryStream =
            new MemoryStream(
                Encoding.UTF8.GetBytes(
                    WorkflowXamlUtils.GetWorkflowContentFromPath(WorkflowXamlUtils.TemplateWorkflowPath)));

        // LocalAssembly lets the reader resolve types from this assembly. The template root must
        // load as a DynamicActivity, because the 'as' cast gives null otherwise.
        var dynamicActivity = ActivityXamlServices.Load(new XamlXmlReader(xamlMemoryStream, new XamlXmlReaderSettings
            {
                LocalAssembly = System.Reflection.Assembly.GetExecutingAssembly()
            }), new ActivityXamlServicesSettings
            {
                CompileExpressions = false
            }) as
            DynamicActivity;
        
        // The lambda captures the instance, so each call to Implementation returns that same
        // activity object.
        dynamicActivity.Implementation = () => activityInstance;

        return dynamicActivity;
    }
}
