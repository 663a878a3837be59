/*
 * Swaps a method's attribute in a C# source file between the workflow and test-case marker names.
 * It parses the file with Roslyn, rewrites one attribute node and writes the text back through the
 * injected file system. ConvertToWorkflow and ConvertToTestCase only pick the direction, while
 * ReplaceAttribute does the search and rewrite.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System.IO.Abstractions;
using System.Linq;
using System.Threading;

namespace UiPath.Studio.Plugin.Workflow.Testing.Utilities
{
    public static class CodedWorkflowUtilities
    {
        public static void ReplaceAttribute(string filePath, string oldAttributeName, string newAttributeName, IFileSystem fileSystem)
        {
            var fileContent = fileSystem.File.ReadAllText(filePath);
            var tree = CSharpSyntaxTree.ParseText(fileContent, cancellationToken: CancellationToken.None);
            var root = tree.GetRoot(CancellationToken.None);
            // A public class only gates the rewrite; the method search below scans the whole tree,
            // not just this class.
            var classDeclaration = root.DescendantNodes().OfType<ClassDeclarationSyntax>().FirstOrDefault(m => m.Modifiers.Any(mo => mo.IsKind(SyntaxKind.PublicKeyword)));
            if (classDeclaration is not null)
            {
                // Only the first public method carrying the old attribute is changed; later
                // matches keep it.
                var methodDeclaration = root.DescendantNodes().OfType<MethodDeclarationSyntax>().FirstOrDefault(m => m.Modifiers.Any(mo => mo.IsKind(SyntaxKind.PublicKeyword)) && m.AttributeLists.SelectMany(al => al.Attributes).Any(attr => IsAttributeEqual(attr.Name.ToString(), oldAttributeName)));
                if (methodDeclaration is not null)
                {
                    var attribute = methodDeclaration.AttributeLists.FirstOrDefault(al => al.Attributes.Any(a => IsAttributeEqual(a.Name.ToString(), oldAttributeName)));
                    if (attribute is not null)
                    {
                        var attributeToDelete = attribute.Attributes.FirstOrDefault(a => IsAttributeEqual(a.Name.ToString(), oldAttributeName));
                        string content;
                        if (attributeToDelete is not null)
                        {
                            // The new attribute is a bare name, so arguments on the old one are
                            // dropped, e.g. [TestCase(1)] becomes [Workflow].
                            var newAttribute = SyntaxFactory.Attribute(SyntaxFactory.IdentifierName(newAttributeName));
                            var newAttributeList = attribute.ReplaceNode(attributeToDelete, newAttribute);
                            // Syntax nodes are immutable, so ReplaceNode returns a new tree that
                            // must be reassigned to root before serializing.
                            root = root.ReplaceNode(attribute, newAttributeList);
                        }
                        // ToFullString keeps comments and whitespace, leaving the rest of the file
                        // as it was.
                        content = root.ToFullString();
                        fileSystem.File.WriteAllText(filePath, content);
                    }
                }
            }
        }

        private static bool IsAttributeEqual(string fullyQualifiedAttributeName, string oldAttrbutteName)
        {
            // Compares the name as written: "TestCaseAttribute" matches "TestCase", but a
            // qualified "X.TestCase" does not.
            return fullyQualifiedAttributeName == oldAttrbutteName || fullyQualifiedAttributeName == oldAttrbutteName + "Attribute";
        }

        public static void ConvertToWorkflow(string codedTestCasePath, IFileSystem fileSystem)
        {
            ReplaceAttribute(codedTestCasePath, "TestCase", "Workflow", fileSystem);
        }

        public static void ConvertToTestCase(string codedWorkflowPath, IFileSystem fileSystem)
        {
            ReplaceAttribute(codedWorkflowPath, "Workflow", "TestCase", fileSystem);
        }
    }
}
