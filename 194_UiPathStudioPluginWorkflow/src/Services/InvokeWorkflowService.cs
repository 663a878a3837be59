/*
 * Turns a selected activity into a standalone workflow and returns an activity that invokes it; it
 * also creates invoke activities for existing workflow files. Extraction wraps the activity in an
 * ActivityBuilder and adds imports, assembly references, the C# expression editor when needed, and
 * one property per argument in scope. It then serializes the builder to XAML for the prompt. The
 * prompt and the file creation run through the proxy stored by Connect, which InvokeWorkflowProxy
 * calls when it connects. Without that proxy, OpenInvokedWorkflow is dropped and extraction cannot
 * reach the prompt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UiPath.Shared.Activities.Model;
using UiPath.Shared.EnumerableExtensions;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.Utilities;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Interfaces;
using System.Activities;
using Expressions = System.Activities.Expressions;
using System.Activities.Presentation.Expressions;
using UiPath.Workflow.Operations.Handling;
using UiPath.Shared.Extensions;
using ExpressionUtilities = UiPath.Studio.Plugin.Workflow.CodeAnalysis.Utilities.ExpressionUtilities;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    internal class InvokeWorkflowService : MarshalByRefServiceBase, IDuplexService<IInvokeWorkflowProxy>, IInvokeWorkflowService
    {
        /// <summary>
        /// Set only by Connect; null until the proxy connects.
        /// </summary>
        IInvokeWorkflowProxy _primaryAppDomainProxy;

        private readonly IWorkflowXamlWriter _workflowXamlWriter;
        private readonly IWorkflowImportReferenceService _importsService;
        private readonly ITextExpressionClassMethods _textExpression;
        private readonly IRefactoringsService _refactoringsService;
        private readonly IProjectWrapper _projectWrapper;

        public bool HasInvokeWorkflowSupport => this._refactoringsService.HasInvokeWorkflowSupport;

        public InvokeWorkflowService(
            IWorkflowXamlWriter workflowXamlWriter,
            IWorkflowImportReferenceService importsService,
            ITextExpressionClassMethods textExpression,
            IRefactoringsService refactoringsService,
            IProjectWrapper projectWrapper
        )
        {
            this._workflowXamlWriter = workflowXamlWriter;
            this._importsService = importsService;
            this._textExpression = textExpression;
            this._refactoringsService = refactoringsService;
            this._projectWrapper = projectWrapper;
        }

        public void Connect(IInvokeWorkflowProxy proxy)
        {
            this._primaryAppDomainProxy = proxy;
        }

        public void OpenInvokedWorkflow(string invokedPath)
        {
            // Without a connected proxy, the request is dropped silently.
            if (_primaryAppDomainProxy == null)
            {
                return;
            }

            _primaryAppDomainProxy.OpenInvokedWorkflow(invokedPath);
        }

        public void SetExpressionActivityEditor(ActivityBuilder activityBuilder)
        {
            if (this._projectWrapper.ExpressionLanguage == global::UiPath.Project.ExpressionLanguage.CSharp)
            {
                // Only C# projects get an explicit expression editor setting; other languages keep
                // the builder's default.
                ExpressionActivityEditor.SetExpressionActivityEditor(activityBuilder, ExpressionUtilities.CSharpDisplayName);
            }
        }

        public async Task<Activity> ExtractAsWorkflow(
            Activity activity,
            IEnumerable<string> importReferences,
            IEnumerable<string> assemblies,
            IEnumerable<InvokableArgument> argumentsInScope)
        {
            if (activity == null)
            {
                return null;
            }

            var activityBuilder = new ActivityBuilder { Implementation = activity };

            // Union merges the caller's namespaces and assemblies with the defaults and removes
            // duplicates, so a default that was already passed in appears only once.
            importReferences = importReferences.Union(this._importsService.DefaultImportReferences.Select(i => i.Namespace));
            assemblies = assemblies.Union(ExpressionUtilities.DefaultAssemblies);

            // Each assembly string is parsed by AssemblyName, so a malformed name throws here
            // before any prompt is shown.
            SetImportsForImplementation(importReferences, assemblies.Select(a => new Expressions.AssemblyReference { AssemblyName = new AssemblyName(a) }).ToList(), activityBuilder);
            this.SetExpressionActivityEditor(activityBuilder);
            // Adds one DynamicActivityProperty per argument in scope, so the extracted workflow
            // declares those arguments as its own.
            PopulateActivityBuilderWithArguments(activityBuilder, argumentsInScope);

            // The serialized builder reaches the proxy as template data and is set as TemplateData
            // on the prompt's template.
            var promptData = new ExtractAsWorkflowPromptData { ActivityDisplayName = activity.DisplayName, TemplateData = _workflowXamlWriter.SaveAsString(activityBuilder) };

            var path = string.Empty;
            using (var job = _primaryAppDomainProxy.ShowExtractAsWorkflowPrompt(promptData))
            using (var awaitable = job.AsAwaitable())
            {
                // The proxy returns the project-relative path of the new file, or an empty string
                // when the prompt is cancelled or creation fails.
                path = await awaitable;
            }

            if (path == string.Empty)
            {
                return null; // User canceled
            }

            // Create the invocation activity here
            return _refactoringsService.GetInvokeWorkflowRefactoring()
                .TryCreateInvokeActivityWithArguments(path, argumentsInScope.ToDictionary(a => a.Name, a => CreateArgument(a)));
        }

        public Activity CreateInvokeActivity(string workflowPath)
        {
            // Uses the same invoke-workflow refactoring as extraction, here for an existing
            // workflow path.
            var refactoring = _refactoringsService.GetInvokeWorkflowRefactoring();
            return refactoring.CreateInvokeActivity(workflowPath);
        }

        private void SetImportsForImplementation(IEnumerable<string> importReferences, IList<Expressions.AssemblyReference> assemblyReferences, ActivityBuilder activityBuilder)
        {
            // Distinct drops repeated namespaces before they are set on the builder.
            _textExpression.SetNamespacesForImplementation(activityBuilder, importReferences.Distinct().ToList());
            _textExpression.SetReferencesForImplementation(activityBuilder, assemblyReferences);
        }

        /// <summary>
        /// For example, an argument named total with direction In and inner type Int32 yields an
        /// InArgument&lt;Int32&gt;. Its Expression is built by GetExpressionForResult from the name
        /// "total". Building the name-to-argument map with ToDictionary throws if two arguments in
        /// scope share a name.
        /// </summary>
        private Argument CreateArgument(InvokableArgument argument)
        {
            var result = (Argument)Activator.CreateInstance(GetArgumentType(argument));
            result.Expression = GetExpressionForResult(argument);
            return result;
        }

        private ActivityWithResult GetExpressionForResult(InvokableArgument argument)
        {
            // The open generic type comes from the argument's direction and the project's
            // expression language and is closed over the argument's inner type. Its constructor
            // receives the argument name.
            var activityType = VariableExtensions.GetArgumentTypeFromDirection(argument.Direction, _projectWrapper.ExpressionLanguage).MakeGenericType(argument.ArgumentInnerType);

            return (ActivityWithResult)Activator.CreateInstance(activityType, argument.Name);
        }

        private void PopulateActivityBuilderWithArguments(ActivityBuilder activityBuilder, IEnumerable<InvokableArgument> invocationArguments)
        {
            invocationArguments.ForEach(arg =>
            {
                // The property type is the same one GetArgumentType gives CreateArgument, so each
                // declared argument matches the argument passed to the invocation.
                activityBuilder.Properties.Add(new DynamicActivityProperty { Name = arg.Name, Type = GetArgumentType(arg) });
            });
        }

        private Type GetArgumentType(InvokableArgument arg)
        {
            Type baseType;

            switch (arg.Direction)
            {
                case ArgumentDirection.In:
                    baseType = typeof(InArgument<>);
                    break;

                case ArgumentDirection.Out:
                    baseType = typeof(OutArgument<>);
                    break;

                case ArgumentDirection.InOut:
                    baseType = typeof(InOutArgument<>);
                    break;

                default:
                    // Only In, Out and InOut are mapped; any other direction throws and aborts
                    // extraction.
                    throw new NotImplementedException(arg.Direction.ToString());
            }

            // For example, Out with List<string> gives OutArgument<List<string>>.
            return baseType.MakeGenericType(arg.ArgumentInnerType);
        }
    }
}
