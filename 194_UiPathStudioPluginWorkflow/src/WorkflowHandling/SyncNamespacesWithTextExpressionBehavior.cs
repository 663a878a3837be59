/*
 * Keeps the workflow's text-expression imports and assembly references in step when a namespace
 * entry is added to the model. On a collection-item addition of a NamespaceData item, the
 * namespace string is appended to the activity builder's implementation namespaces unless it is
 * already there. If the designer's imports data maps that namespace to assemblies and none of them
 * is referenced yet, a reference to the first listed assembly is added. A non-public validation
 * method on the imports control is then called through reflection; that call is built once and
 * reused.
 */
using System.Activities.Expressions;
using System.Activities.Presentation.Services;
using System.Activities.Presentation.View;
using System.Reflection;
using System.Windows.Controls;
using UiPath.Project;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using UiPath.Studio.Workflow.Shared.Utilities;
using static UiPath.Shared.ExceptionMethods;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling
{
    public sealed class SyncNamespacesWithTextExpressionBehavior : ModelService_ModelChangedBehavior
    {
        private const string NamespaceDataName = "NamespaceData";
        private const string ControlName = "imports1";
        private const string ValidateImportedNamespaces = "ValidateImportedNamespaces";
        private Action _validateImportedNamespaceInvoker;

        public override void Execute(IDesignerOwner designerOwner, ModelChangedEventArgs contextObject)
        {
            if (designerOwner == null || contextObject == null)
            {
                return;
            }

            if (contextObject.ModelChangeInfo?.Value?.ItemType.Name != NamespaceDataName ||
                contextObject.ModelChangeInfo?.ModelChangeType != ModelChangeType.CollectionItemAdded)
            {
                return;
            }

            // The invoker is built on the first matching change and then kept; if building it
            // fails it stays null and the next matching change tries again.
            if (_validateImportedNamespaceInvoker is null)
            {
                CreateValidateNamespaceInvoker(designerOwner);
            }

            var valueToAdd = contextObject.ModelChangeInfo?.Value?.GetCurrentValue()?.ToString();
            if (string.IsNullOrEmpty(valueToAdd))
            {
                return;
            }

            var activityBuilder = designerOwner.GetActivityBuilder();
            var importedNamespaces = TextExpressionHelper.GetNamespacesForImplementation(activityBuilder);
            if (importedNamespaces.Contains(valueToAdd))
            {
                return;
            }

            // A read-only collection is copied to a list before the add, and the result is written
            // back through the setter in both cases.
            if (importedNamespaces.IsReadOnly)
            {
                importedNamespaces = importedNamespaces.ToList();
            }

            importedNamespaces.Add(valueToAdd);
            TextExpressionHelper.SetNamespacesForImplementation(activityBuilder, importedNamespaces);

            // The model root's Imports property exposes an AvailableNamespaces map from namespace
            // to assembly names. If the map is missing, the namespace is not in it or its list is
            // empty, no reference is added and validation is not run.
            var availableNamespaces = designerOwner.GetService<ModelService>().Root?.Properties["Imports"]
                ?.Collection?.Properties["AvailableNamespaces"].ComputedValue as IDictionary<string, List<string>>;
            if (availableNamespaces is null
                || !availableNamespaces.TryGetValue(valueToAdd, out var assemblyNames)
                || assemblyNames.Count is 0)
            {
                return;
            }

            var references = TextExpressionHelper.GetReferencesForImplementation(activityBuilder);
            // Matching is by simple assembly name; if any existing reference's name is in the
            // list, nothing more is done.
            if (references.Select(ar => ar.AssemblyName.Name).Intersect(assemblyNames).Any())
            {
                return;
            }

            if (references.IsReadOnly)
            {
                references = references.ToList();
            }

            references.Add(new AssemblyReference { AssemblyName = new AssemblyName(assemblyNames[0]) });
            TextExpressionHelper.SetReferencesForImplementation(activityBuilder, references);
            // Exceptions raised by the reflected call, including a call on an invoker that was
            // never built, are traced and not rethrown.
            try 
            { 
                _validateImportedNamespaceInvoker();
            }
            catch(Exception ex)
            {
                ex.Trace();
            }
        }

        /// <summary>
        /// Validate Namespaces change of imports designer editor is a private method where the imported namespaces are being sync with TextExpressionEditor.Namespaces. This is need it for cases:
        ///  - when a new namespace is added manually by the user in the federation/workflow designer.
        /// </summary>
        private void CreateValidateNamespaceInvoker(IDesignerOwner designerOwner)
        {
            try
            {
                var designerView = designerOwner.GetService<DesignerView>();
                var importDesigner = (ContentControl)designerView.FindName(ControlName);

                // Looks up the non-public instance method on the runtime type of the control named
                // imports1. A missing control throws here and is traced; a missing method is only
                // noticed when the invoker runs.
                var mi = importDesigner.GetType().GetMethod(ValidateImportedNamespaces, BindingFlags.Instance | BindingFlags.NonPublic);
                _validateImportedNamespaceInvoker = () => { mi.Invoke(importDesigner, null); };
            }
            catch(Exception ex)
            {
                ex.Trace();
            }
        }
    }
}
