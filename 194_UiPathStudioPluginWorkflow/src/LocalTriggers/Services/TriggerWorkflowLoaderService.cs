/*
 * Loads a workflow file into a DynamicActivity plus its preprocessed document, and prepares
 * activity trees for later in-place edits. LoadWorkflow creates the preprocessor on first use,
 * then builds the activity from the document's XML. PrepareForUpdate reaches an internal
 * System.Activities method by reflection and only traces failures.
 */
using System;
using System.Reflection;
using System.Activities;
using System.Activities.XamlIntegration;
using System.Windows.Markup;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.LocalTriggers.Interfaces;
using UiPath.Studio.Plugin.Workflow.LocalTriggers.Models;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.WorkflowProcessor.Common.Interfaces;
using UiPath.WorkflowProcessor.Common.Loader;
using UiPath.WorkflowProcessor.Common.Preprocessing;

namespace UiPath.Studio.Plugin.Workflow.LocalTriggers.Services
{
    public class TriggerWorkflowLoaderService : ITriggerWorkflowLoaderService
    {
        private readonly IProjectWrapper _projectWrapper;
        /// <summary>
        /// Not readonly: EnsureInitialized sets it on the first LoadWorkflow call and it is reused
        /// afterwards, so the project path and name are read only once.
        /// </summary>
        private IWorkflowDocumentPreprocessor _workflowReader;

        public TriggerWorkflowLoaderService(IProjectWrapper projectWrapper)
        {
            _projectWrapper = projectWrapper;
        }

        public WorkflowDocumentInfo LoadWorkflow(string workflowPath)
        {
            EnsureInitialized();
            var workflowDocument = _workflowReader.Load(null, workflowPath, true);
            return new WorkflowDocumentInfo
            {
                DynamicActivity = DynamicActivityLoader.LoadFromXmlDocument(workflowDocument.Document, workflowDocument.RelativePath),
                RelativePath = workflowDocument.RelativePath,
                Document = workflowDocument
            };
        }
        
        private void EnsureInitialized()
        {
            if (_workflowReader == null)
            {
                _workflowReader = new WorkflowDocumentPreprocessor(_projectWrapper.GetProjectPath(), _projectWrapper.GetProjectName());
            }
        }

        public void PrepareForUpdate(Activity activity)
        {
            try
            {
                 // WorkflowInspectionServices is used only to locate the System.Activities
                 // assembly, whose internal types below are found by name.
                 var workflowAssembly = Assembly.GetAssembly(typeof(WorkflowInspectionServices));
                var activityUtilities = workflowAssembly.GetType("System.Activities.ActivityUtilities");
                var processActivityTreeOptions = workflowAssembly.GetType("System.Activities.ProcessActivityTreeOptions");

                var methodInfo = activityUtilities.GetMethod("CacheRootMetadata", BindingFlags.Static | BindingFlags.Public);
                var propertyInfo = processActivityTreeOptions.GetProperty("DynamicUpdateOptionsForImplementation", BindingFlags.Static | BindingFlags.Public);
                
                // Any error ends in the catch below, including a null type, method or property
                // when a lookup by name finds nothing; the activity is left as it was and no
                // exception reaches the caller.
                methodInfo.Invoke(null, new object[] { activity, null, propertyInfo.GetValue(null), null, null});
            }
            catch (Exception e)
            {
                ExceptionMethods.Trace(e, $"Unable to prepare workflow for update: {activity.DisplayName}");
            }
        }
    }
}
