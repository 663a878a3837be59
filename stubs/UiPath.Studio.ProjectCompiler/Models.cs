// Stand-in for the project compiler's models of coded-workflow sources: a parsed file and the
// entry point read from it.
using System.Collections.Generic;
using Microsoft.CodeAnalysis;

namespace UiPath.Studio.ProjectCompiler.Models
{
    /// <summary>A C# source file of the project with its syntax root (null when it could not be parsed).</summary>
    public class CodeSourceFile
    {
        public CodeSourceFile(string filePath, SyntaxNode rootSyntaxNode)
        {
            FilePath = filePath;
            RootSyntaxNode = rootSyntaxNode;
        }

        public string FilePath { get; }

        public SyntaxNode RootSyntaxNode { get; }
    }

    /// <summary>A type as written in the source, with the name it is declared under.</summary>
    public class TypeIdentifierInfo
    {
        public string TypeName { get; set; }

        public string IdentifierName { get; set; }
    }

    /// <summary>An input parameter of the entry point and its default value, if it has one.</summary>
    public class InputArgumentInfo
    {
        public TypeIdentifierInfo TypeInfo { get; set; }

        public SyntaxNode DefaultValueExpression { get; set; }
    }

    /// <summary>
    /// The entry point of a coded workflow: its parameters are the inputs (ref parameters the in/out
    /// arguments), its return value the outputs (each element of a named tuple, else one value named
    /// "result"; a void method gives one entry of type "void").
    /// </summary>
    public class CodedWorkflowWithEntryPoint : UiPath.Studio.CodedWorkflow.Shared.Models.ICodedWorkflowWithEntryPoint
    {
        public string FilePath { get; set; }

        public string ClassName { get; set; }

        public string ClassNamespace { get; set; }

        public string MethodName { get; set; }

        public List<string> Usings { get; } = new List<string>();

        public List<InputArgumentInfo> InArgs { get; } = new List<InputArgumentInfo>();

        public List<TypeIdentifierInfo> OutArgs { get; } = new List<TypeIdentifierInfo>();

        public List<TypeIdentifierInfo> InOutArgs { get; } = new List<TypeIdentifierInfo>();
    }
}
