/*
 * Reads and updates the arguments declared by a workflow XAML file. CreateArguments loads the file
 * as an activity builder, replaces each requested argument whose signature differs from the
 * existing one, and writes the file back only when something changed. GetArguments delegates to
 * the content extractor.
 */
using System.Activities;
using System.Collections.Generic;
using System.Linq;
using UiPath.Project;

using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    public class WorkflowArgumentService : MarshalByRefServiceBase, IWorkflowArgumentService
    {
        private readonly IWorkflowContentExtractor _contentExtractor;
        private readonly IWorkflowXamlReader _workflowXamlReader;
        private readonly IWorkflowXamlWriter _workflowXamlWriter;

        public WorkflowArgumentService(IWorkflowXamlReader workflowXamlReader, IWorkflowXamlWriter workflowXamlWriter, IWorkflowContentExtractor contentExtractor)
        {
            _workflowXamlReader = workflowXamlReader;
            _workflowXamlWriter = workflowXamlWriter;
            _contentExtractor = contentExtractor;
        }

        public void CreateArguments(string file, IEnumerable<IWorkflowArgumentInfo> arguments)
        {
            var activityBuilder = _workflowXamlReader.LoadFromFile(file);
            // Existing arguments keyed by name; duplicate names would make ToDictionary throw.
            var activityBuilderArguments = activityBuilder.Properties.EnumerateArguments().ToDictionary(arg => arg.Name);

            bool argumentsChanged = false;
            foreach (var argument in arguments)
            {
                if (!argument.HasSignatureEquivalent(activityBuilderArguments))
                {
                    argumentsChanged = true;
                    // A same-named property with a different signature is removed first so the new
                    // declaration replaces it.
                    if (activityBuilder.Properties.Contains(argument.Name))
                    {
                        activityBuilder.Properties.Remove(argument.Name);
                    }
                    // Type.GetType returns null when ArgumentType cannot be resolved from that
                    // name.
                    activityBuilder.Properties.Add(new DynamicActivityProperty() { Name = argument.Name, Type = System.Type.GetType(argument.ArgumentType) });
                }
            }
            if (argumentsChanged)
                _workflowXamlWriter.SaveToFile(file, activityBuilder);
        }

        public WorkflowArgumentInfo[] GetArguments(string file) => _contentExtractor.GetWorkflowArgumentsFast(file).ToArray();
    }
}
