/*
 * Classifies C# source text by parsing it with Roslyn and counting method declarations that carry
 * a given attribute. Source counts as a workflow only when exactly one method has the Workflow
 * attribute, and as a test case when at least one method has TestCase.
 */
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows
{
    public static class CodedWorkflowUtils
    {
        public static bool IsCodedWorkflow(string code)
        {
            int count = GetMethodCountWithAttribute(code, new[] { "Workflow", "WorkflowAttribute" });
            // Zero attributed methods and two or more both return false.
            return count == 1;
        }

        public static bool IsCodedTestCase(string code)
        {
            int count = GetMethodCountWithAttribute(code, new[] { "TestCase", "TestCaseAttribute" });
            return count > 0;
        }

        private static int GetMethodCountWithAttribute(string code, params string[] attributeTypes)
        {
            try
            {
                var sourceSyntaxTree = CSharpSyntaxTree.ParseText(code);
                var allMethods = sourceSyntaxTree.GetRoot().DescendantNodes().OfType<MethodDeclarationSyntax>();
                var methodsHaveAttributes = allMethods.Where(methodNode => methodNode.AttributeLists.Any(attributeList =>
                    attributeList.Attributes.Any(attribute => attributeTypes.Contains(attribute.Name.ToString()))));
                return methodsHaveAttributes.Count();
            }
            catch
            {
                // Any exception during parsing or counting returns 0, which makes both checks
                // false.
                return 0;
            }
        }

    }
}
