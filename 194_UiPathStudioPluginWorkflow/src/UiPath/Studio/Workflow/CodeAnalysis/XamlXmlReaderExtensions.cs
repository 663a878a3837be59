using System.Collections.Generic;
using System.Xaml;

namespace UiPath.Studio.Workflow.CodeAnalysis
{
    /// <summary>
    /// Reads a workflow file's structure forward only, without loading it: its namespace
    /// declarations, an object, a member of the current object, and the variables of a Variables
    /// member.
    /// </summary>
    public static class XamlXmlReaderExtensions
    {
        private const string VariableTypeName = "Variable";
        private const string NameMember = "Name";
        private const string DefaultMember = "Default";

        /// <summary>
        /// The namespace declarations that open the file; the reader stops on the first node after
        /// them (the root object).
        /// </summary>
        public static IReadOnlyList<NamespaceDeclaration> ReadNamespaces(this XamlXmlReader reader)
        {
            var namespaces = new List<NamespaceDeclaration>();
            while (reader.Read())
            {
                if (reader.NodeType != XamlNodeType.NamespaceDeclaration)
                {
                    break;
                }

                namespaces.Add(reader.Namespace);
            }

            return namespaces;
        }

        /// <summary>
        /// Enters the object the reader is on, or the next one, and returns its type; null at the
        /// end of the file.
        /// </summary>
        public static XamlType StartReadObject(this XamlXmlReader reader)
        {
            if (reader.NodeType == XamlNodeType.StartObject)
            {
                return reader.Type;
            }

            while (reader.Read())
            {
                if (reader.NodeType == XamlNodeType.StartObject)
                {
                    return reader.Type;
                }
            }

            return null;
        }

        /// <summary>
        /// Moves to the named member of the current object, skipping the objects of its other
        /// members; false when the object ends first.
        /// </summary>
        public static bool SeekMember(this XamlXmlReader reader, string memberName)
        {
            var depth = 0;
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XamlNodeType.StartObject:
                    case XamlNodeType.GetObject:
                        depth++;
                        break;
                    case XamlNodeType.EndObject:
                        if (depth == 0)
                        {
                            return false;
                        }

                        depth--;
                        break;
                    case XamlNodeType.StartMember:
                        if (depth == 0 && reader.Member.Name == memberName)
                        {
                            return true;
                        }

                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// The variables of the member the reader is on (a Variables collection), read up to the
        /// member's end.
        /// </summary>
        public static IEnumerable<XamlVariable> ReadVariables(this XamlXmlReader reader)
        {
            var variables = new List<XamlVariable>();
            var depth = 0;
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XamlNodeType.StartObject when reader.Type.Name == VariableTypeName:
                        variables.Add(ReadVariable(reader));
                        break;
                    case XamlNodeType.StartObject:
                    case XamlNodeType.GetObject:
                        depth++;
                        break;
                    case XamlNodeType.EndObject:
                        depth--;
                        break;
                    case XamlNodeType.EndMember:
                        if (depth == 0)
                        {
                            return variables;
                        }

                        break;
                }
            }

            return variables;
        }

        /// <summary>
        /// Reads the variable object the reader is on, through its end: its name, and the first text
        /// of its default value (the expression, whatever form it is written in).
        /// </summary>
        private static XamlVariable ReadVariable(XamlXmlReader reader)
        {
            var variable = new XamlVariable { Type = reader.Type };
            var depth = 0;
            string member = null;
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XamlNodeType.StartObject:
                    case XamlNodeType.GetObject:
                        depth++;
                        break;
                    case XamlNodeType.EndObject:
                        if (depth == 0)
                        {
                            return variable;
                        }

                        depth--;
                        break;
                    case XamlNodeType.StartMember:
                        if (depth == 0)
                        {
                            member = reader.Member.Name;
                        }

                        break;
                    case XamlNodeType.EndMember:
                        if (depth == 0)
                        {
                            member = null;
                        }

                        break;
                    case XamlNodeType.Value:
                        if (member == NameMember && depth == 0)
                        {
                            variable.Name = reader.Value as string;
                        }
                        else if (member == DefaultMember && variable.DefaultValue == null)
                        {
                            variable.DefaultValue = reader.Value as string;
                        }

                        break;
                }
            }

            return variable;
        }
    }
}
