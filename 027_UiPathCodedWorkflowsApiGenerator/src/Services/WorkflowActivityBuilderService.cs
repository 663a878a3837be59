/*
 * Turns a method description and an existing dynamic activity into an activity builder. It reuses
 * the activity's implementation and exposes each parameter and the return value as a property. It
 * copies the Visual Basic settings and the expression editor, and sets namespaces and assembly
 * references taken from the shared generator context.
 */
using System.Activities;
using Microsoft.VisualBasic.Activities;
using UiPath.CodedWorkflowsApiGenerator.ActivitiesMetadata;
using System.Activities.Presentation.Expressions;
using System.Activities.Expressions;
using UiPath.CodedWorkflowsApiGenerator.Interfaces;
using System.Linq;
using UiPath.Activities.Contracts;
using Microsoft.CSharp.Activities;
using UiPath.CodedWorkflowsApiGenerator.Utils;

namespace UiPath.CodedWorkflowsApiGenerator.Services
{
    public class WorkflowActivityBuilderService : IWorkflowActivityBuilderService
    {
        private readonly IApiServiceGeneratorContext _context;
        public WorkflowActivityBuilderService(IApiServiceGeneratorContext context)
        {
            _context = context;
        }
        public ActivityBuilder ConstructActivityBuilder(MethodMetadata methodMetadata, DynamicActivity activity)
        {
            // The builder takes the method name and shares the dynamic activity's implementation.
            var workflow = new ActivityBuilder
            {
                Name = methodMetadata.MethodName,
                Implementation = activity.Implementation()
            };

            var parameters = new List<ParameterMetadata>();
            parameters.AddRange(methodMetadata.Parameters);

            // The return value is appended after the inputs, so it becomes the last property.
            if (methodMetadata.ReturnParameter != null)
            {
                parameters.Add(methodMetadata.ReturnParameter);
            }

            foreach (var parameter in parameters)
            {


                // Argument.Create picks the argument type from the direction, such as an
                // InArgument or OutArgument of the parameter type, and that type becomes the
                // property type.
                var argument = Argument.Create(parameter.Type, parameter.Direction);
                // The bound expression is C# source naming the generated parameter, while the
                // property keeps the activity's original name.
                argument.Expression = new CSharpValue<string>(parameter.Name);

                var property = new DynamicActivityProperty
                {
                    Name = parameter.OriginalName,
                    Type = argument.GetType()
                };

                workflow.Properties.Add(property);
            }

            // Settings and editor are copied only when the source activity has them.
            var settings = VisualBasic.GetSettings(activity);
            if (settings != null)
            {
                VisualBasic.SetSettings(workflow, settings);
            }

            var editor = ExpressionActivityEditor.GetExpressionActivityEditor(activity);
            if (editor != null)
            {
                ExpressionActivityEditor.SetExpressionActivityEditor(workflow, editor);
            }

            var usings = _context.Usings.Keys.ToList();

            // The implementation's own assembly is referenced first, then assemblies collected in
            // the context, then the fixed base XAML references.
            var references = new List<AssemblyReference>
            {
                new (activity.Implementation().GetType().Assembly.GetName().Name)
            };
            references.AddRange(_context.AssemblyReferences.Values);
            references.AddRange(AssemblyUtils.XamlBaseAssemblyReferences);
            TextExpression.SetNamespacesForImplementation(workflow, usings
                .Where(n => typeof(WorflowExecutorExtensions).Namespace != n)
                .ToArray());
            TextExpression.SetReferencesForImplementation(workflow, references.ToArray());

            return workflow;
        }
    }
}
