using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation.Model;
using System.Activities.Statements;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UiPath.Platform.Triggers;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    /// <summary>
    /// The refactorings that the loaded activity packages offer: the first trigger refactoring and
    /// the first invoke-workflow refactoring found among the package assemblies (public classes
    /// with a parameterless constructor), and the edits made with them in the open designers.
    /// </summary>
    internal class RefactoringsService : MarshalByRefServiceBase, IRefactoringsService
    {
        private const string WorkflowFileNameProperty = "WorkflowFileName";
        private const string PathSeparatorsPattern = "((\\\\+)|(/+))";

        private readonly IDesignerRepository _designerRepository;
        private ITriggerRefactoring _triggerRefactoring;
        private InvokeWorkflowRefactoring _invokeWorkflowRefactoring;
        private Type _invokeWorkflowActivityType;

        public RefactoringsService(IDesignerRepository designerRepository)
        {
            _designerRepository = designerRepository;
        }

        public bool HasTriggerSupportV2 => _triggerRefactoring is ITriggerRefactoring2;

        public bool HasInvokeWorkflowSupport => _invokeWorkflowRefactoring != null;

        public void Load(IAssemblyContainer assemblyContainer)
        {
            foreach (var type in assemblyContainer.Assemblies.SelectMany(a => GetCreatableTypes(a.Assembly)))
            {
                if (_triggerRefactoring == null && typeof(ITriggerRefactoring).IsAssignableFrom(type))
                {
                    _triggerRefactoring = (ITriggerRefactoring)Activator.CreateInstance(type);
                }
                else if (_invokeWorkflowRefactoring == null && typeof(InvokeWorkflowRefactoring).IsAssignableFrom(type))
                {
                    _invokeWorkflowRefactoring = (InvokeWorkflowRefactoring)Activator.CreateInstance(type);
                }
            }
        }

        public ITriggerRefactoring GetTriggerRefactoringInstance() => _triggerRefactoring;

        public ITriggerRefactoring2 GetTriggerRefactoringInstanceV2() => _triggerRefactoring as ITriggerRefactoring2;

        public InvokeWorkflowRefactoring GetInvokeWorkflowRefactoring() => _invokeWorkflowRefactoring;

        public Type GetInvokeWorkflowActivityType()
        {
            return _invokeWorkflowActivityType ??= _invokeWorkflowRefactoring?.CreateInvokeActivity(string.Empty)?.GetType();
        }

        /// <summary>
        /// Each invoke of the open workflow whose file (separators aside, case aside) is an old path
        /// is pointed at the new one.
        /// </summary>
        public void RemapFileReferencesInDesigner(string workflowId, Dictionary<string, string> changedRelativePaths)
        {
            var designer = _designerRepository.TryGetDesigner(workflowId);
            var invokeType = GetInvokeWorkflowActivityType();
            if (designer == null || invokeType == null || changedRelativePaths == null)
            {
                return;
            }

            foreach (var invoke in designer.GetAllActivities().Where(a => invokeType.IsAssignableFrom(a.ItemType)))
            {
                var property = invoke.Properties[WorkflowFileNameProperty];
                var path = GetPath(property?.ComputedValue);
                if (path == null)
                {
                    continue;
                }

                var newPath = changedRelativePaths.FirstOrDefault(c => string.Equals(Normalize(c.Key), Normalize(path), StringComparison.InvariantCultureIgnoreCase)).Value;
                if (newPath != null)
                {
                    property.SetValue(property.ComputedValue is string ? (object)newPath : new InArgument<string>(newPath));
                }
            }
        }

        /// <summary>Each WriteLine of the open workflow becomes an invoke of the given workflow.</summary>
        public bool ReplaceWriteLinesWithInvoke(string workflowId, string invokedWorkflowPath)
        {
            var designer = _designerRepository.TryGetDesigner(workflowId);
            if (designer == null || _invokeWorkflowRefactoring == null)
            {
                return false;
            }

            var replaced = false;
            foreach (var writeLine in designer.GetAllActivities().Where(a => typeof(WriteLine).IsAssignableFrom(a.ItemType)).ToList())
            {
                replaced |= Replace(writeLine, _invokeWorkflowRefactoring.CreateInvokeActivity(invokedWorkflowPath));
            }

            return replaced;
        }

        private static bool Replace(ModelItem activity, Activity replacement)
        {
            if (activity.Source != null)
            {
                activity.Source.SetValue(replacement);
                return true;
            }

            if (activity.Parent is ModelItemCollection collection)
            {
                var index = collection.IndexOf(activity);
                if (index >= 0)
                {
                    collection.RemoveAt(index);
                    collection.Insert(index, replacement);
                    return true;
                }
            }

            return false;
        }

        private static string GetPath(object value)
        {
            switch (value)
            {
                case string path:
                    return path;
                case InArgument<string> argument when argument.Expression is Literal<string> literal:
                    return literal.Value;
                default:
                    return null;
            }
        }

        private static string Normalize(string path) => path == null ? null : Regex.Replace(path, PathSeparatorsPattern, "\\");

        private static IEnumerable<Type> GetCreatableTypes(Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetExportedTypes();
            }
            catch (Exception e) when (e is ReflectionTypeLoadException || e is NotSupportedException || e is TypeLoadException || e is System.IO.FileNotFoundException)
            {
                return Enumerable.Empty<Type>();
            }

            return types.Where(t => t.IsClass && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null);
        }
    }
}
