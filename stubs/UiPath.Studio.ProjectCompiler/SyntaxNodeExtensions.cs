// Stand-in for the project compiler's entry-point reader: finds the workflow method of a coded
// workflow's syntax tree and reads its arguments.
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using UiPath.Studio.ProjectCompiler.Models;

namespace UiPath.Studio.ProjectCompiler.Extensions
{
    public static class SyntaxNodeExtensions
    {
        private static readonly string[] EntryPointAttributes = { "Workflow", "WorkflowAttribute", "TestCase", "TestCaseAttribute" };

        public const string SingleOutputName = "result";

        /// <summary>
        /// Reads the entry point of the coded workflow in <paramref name="root"/>: the first method marked
        /// [Workflow] or [TestCase], else a public method named Execute. A file without one gives no arguments.
        /// </summary>
        public static CodedWorkflowWithEntryPoint ParseEntryPoint(this SyntaxNode root, string filePath)
        {
            var result = new CodedWorkflowWithEntryPoint { FilePath = filePath };
            var methods = root.DescendantNodes().OfType<MethodDeclarationSyntax>().ToList();
            var method = methods.FirstOrDefault(m => m.AttributeLists.SelectMany(l => l.Attributes)
                             .Any(a => EntryPointAttributes.Contains(LastName(a.Name))))
                         ?? methods.FirstOrDefault(m => m.Identifier.Text == "Execute" && m.Modifiers.Any(SyntaxKind.PublicKeyword));

            result.Usings.AddRange(root.DescendantNodes().OfType<UsingDirectiveSyntax>()
                .Where(u => u.Alias == null && u.StaticKeyword.IsKind(SyntaxKind.None) && u.Name != null)
                .Select(u => u.Name.ToString()));
            if (method == null)
            {
                return result;
            }

            var type = method.Ancestors().OfType<TypeDeclarationSyntax>().FirstOrDefault();
            result.ClassName = type?.Identifier.Text;
            result.ClassNamespace = string.Join(".", method.Ancestors().OfType<BaseNamespaceDeclarationSyntax>()
                .Reverse().Select(n => n.Name.ToString()));
            result.MethodName = method.Identifier.Text;

            foreach (var parameter in method.ParameterList.Parameters)
            {
                var info = new TypeIdentifierInfo { TypeName = parameter.Type?.ToString(), IdentifierName = parameter.Identifier.Text };
                if (parameter.Modifiers.Any(SyntaxKind.RefKeyword))
                {
                    result.InOutArgs.Add(info);
                }
                else if (parameter.Modifiers.Any(SyntaxKind.OutKeyword))
                {
                    result.OutArgs.Add(info);
                }
                else
                {
                    result.InArgs.Add(new InputArgumentInfo { TypeInfo = info, DefaultValueExpression = parameter.Default?.Value });
                }
            }

            if (method.ReturnType is TupleTypeSyntax tuple)
            {
                result.OutArgs.InsertRange(0, tuple.Elements.Select((e, i) => new TypeIdentifierInfo
                {
                    TypeName = e.Type.ToString(),
                    IdentifierName = e.Identifier.IsKind(SyntaxKind.None) ? $"Item{i + 1}" : e.Identifier.Text,
                }));
            }
            else
            {
                result.OutArgs.Insert(0, new TypeIdentifierInfo { TypeName = method.ReturnType.ToString(), IdentifierName = SingleOutputName });
            }

            return result;
        }

        private static string LastName(NameSyntax name) => name switch
        {
            QualifiedNameSyntax qualified => qualified.Right.Identifier.Text,
            SimpleNameSyntax simple => simple.Identifier.Text,
            _ => name.ToString(),
        };
    }
}
