/*
 * Extension methods that turn Actipro reflection definitions of types, members and parameters into
 * fragments of C# declaration text. Most methods return either a keyword followed by one space or
 * an empty string, so a caller can join the pieces in declaration order without adding separators.
 * The name helpers build short or fully qualified names, including generic argument lists, and
 * BaseType and WrapNamespace build the surrounding base list and namespace blocks. Override is the
 * only method that reads source text: it maps the member's source range to lines and searches
 * those lines for the keyword.
 */
using System;
using System.Linq;
using System.Text;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Languages.CSharp.Implementation;
using ActiproSoftware.Text.Languages.DotNet.Reflection;
using ActiproSoftware.Text.Parsing.LLParser;
using ActiproSoftware.Text.Utility;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.Extensions
{
    internal static class TypeDefinitionExtensions
    {
        /// <summary>
        /// Platform newline, used after the [Obsolete] attribute and inside the namespace wrappers.
        /// </summary>
        private static readonly string Endl = Environment.NewLine;
        /// <summary>
        /// One shared parser, used in Override only to create token readers that turn offsets into
        /// line positions.
        /// </summary>
        private static readonly CSharpParser Parser = new();
        private const string OverrideKeyword = "override";

        public static string Abstract(this ITypeMemberDefinition typeMemberDefinition)
        {
            return typeMemberDefinition.IsAbstract ? "abstract " : string.Empty;
        }

        public static string Abstract(this ITypeDefinition typeDef)
        {
            return typeDef.IsAbstract ? "abstract " : string.Empty;
        }

        /// <summary>
        /// The keyword comes from IsExtension, not from a static flag, so a type whose IsExtension
        /// is false gets no "static " here.
        /// </summary>
        public static string IsStatic(this ITypeDefinition typeDef)
        {
            return typeDef.IsExtension ? "static " : string.Empty;
        }

        public static string TypeName(this ITypeReference typeReference)
        {
            // Void is matched by its qualified-name text so that the keyword is emitted instead of
            // the type name.
            if (typeReference.QualifiedName.ToString() == "global::System.Void")
            {
                return "void";
            }

            return TypeName(typeReference.QualifiedName);
        }

        public static string TypeName(this ITypeDefinition typeDefinition)
        {
            return TypeName(typeDefinition.QualifiedName, true);
        }

        /// <summary>
        /// The last identifier gives the simple name. When it has type arguments, each argument is
        /// rendered by recursion with the same flag, so the generic name always loses its namespace
        /// while its arguments are shortened only when forwardSimpleName is true.
        /// </summary>
        public static string TypeName(this IQualifiedName qualifiedNameReference, bool forwardSimpleName = false)
        {
            var simpleName = qualifiedNameReference.Identifiers.Last();
            // A null last identifier falls back to the full qualified text.
            if (simpleName == null)
            {
                return qualifiedNameReference.ToString();
            }
    
            if (simpleName.HasTypeArguments)
            {
                var sb = new StringBuilder(simpleName.Text + "<");
                foreach (var typeArgument in simpleName.TypeArguments)
                {
                    sb.Append(TypeName(typeArgument, forwardSimpleName));
                    sb.Append(',');
                }

                // Every argument is followed by a comma, so the trailing one is trimmed before
                // closing, e.g. "Pair<K,V," becomes "Pair<K,V>".
                return sb.ToString().Trim(',') + ">";
            }

            // A non-generic name is shortened only when forwardSimpleName is set; otherwise the
            // full qualified text is kept.
            return forwardSimpleName ? simpleName.Text : qualifiedNameReference.ToString();
        }
        
        /// <summary>
        /// For a constructor, the name of the declaring type is used. A generic type's reflection
        /// name carries a backtick and an arity, so "List`1" becomes "List". A name without a
        /// backtick, such as that of a type nested in a generic type, is used as it stands.
        /// </summary>
        public static  string TypeName(this ITypeMemberDefinition typeReference)
        {
            if (typeReference.Kind == TypeMemberDefinitionKind.Constructor)
            {
                var constructorName = ((IReflectionDefinition)typeReference.DeclaringType).Name;
                var isGenericType = ((ITypeReference)typeReference.DeclaringType).IsGenericType;
                var aritySuffix = constructorName.IndexOf('`');

                return isGenericType && aritySuffix >= 0 ? constructorName[..aritySuffix] : constructorName;
            }

            // A non-generic member keeps its reflection name unchanged.
            if (!typeReference.TypeParameters.Any())
            {
                return ((IReflectionDefinition)typeReference).Name;
            }

            // A generic member is written as "Name<T,U>", using the type parameter names and
            // trimming the last comma.
            var sb = new StringBuilder(((IReflectionDefinition)typeReference).Name + "<");
            foreach (var typeParameter in typeReference.TypeParameters)
            {
                sb.Append($"{(typeParameter).Name},");
            }

            return sb.ToString().Trim(',') + ">";
        }

        public static string ReturnType(this ITypeMemberDefinition typeReference)
        {
            // Constructors and members without a return type yield an empty string, so nothing is
            // written before the name.
            if (typeReference.Kind == TypeMemberDefinitionKind.Constructor || typeReference.ReturnType == null)
            {
                return string.Empty;
            }

            if (typeReference.ReturnType.QualifiedName.ToString() == "global::System.Void")
            {
                return "void";
            }

            var simpleName = typeReference.ReturnType.QualifiedName.Identifiers.Last();
            // Short names are used only when the last identifier has type arguments and at least
            // one of them has a non-null ElementName; in every other case the full qualified text
            // is returned.
            if (simpleName != null && simpleName.TypeArguments.Any() && !simpleName.TypeArguments.All(x => x.ElementName == null) ) 
            {
                return TypeName(typeReference.ReturnType.QualifiedName, true);
            }

            return typeReference.ReturnType.QualifiedName.ToString();
        }

        public static string Kind(this ITypeDefinition typeReference)
        {
            return typeReference.Kind switch
            {
                TypeDefinitionKind.Class => "class ",
                TypeDefinitionKind.Delegate => "delegate ",
                TypeDefinitionKind.Enum => "enum ",
                TypeDefinitionKind.Interface => "interface ",
                TypeDefinitionKind.Struct => "struct ",
                _ => string.Empty
            };
        }
        
        public static string Virtual(this ITypeMemberDefinition typeMemberDefinition)
        {
            return typeMemberDefinition.IsVirtual ? "virtual " : string.Empty;
        }

        /// <summary>
        /// The source is a Lazy so that it is read only when the member has a source location. A
        /// null location or a location without a text range gives an empty string, because the
        /// null-conditional test falls back to true.
        /// </summary>
        public static string Override(this ITypeMemberDefinition typeMemberDefinition, Lazy<string> sourceCode)
        {
            if (!typeMemberDefinition.SourceFileLocation?.TextRange.HasValue ?? true)
            {
                return string.Empty;
            }

            var text = sourceCode.Value;
            var textReader = Parser.CreateTokenReader(new StringTextBufferReader(text));
            // The start and end offsets of the member's range are turned into line positions, so
            // the search below covers whole lines.
            var startPosition = textReader.OffsetToPosition(typeMemberDefinition.SourceFileLocation.Value.TextRange!.Value.StartOffset);
            var endPosition = textReader.OffsetToPosition(typeMemberDefinition.SourceFileLocation.Value.TextRange.Value.EndOffset);
            var declarationLines = StringHelper.ConvertTextToLines(text);
            // Both the first and last lines of the range are searched. Contains is a plain
            // substring test, so any occurrence of the word on those lines counts.
            for (var i = startPosition.Line; i <= endPosition.Line; i++)
            {
                if(declarationLines[i].Contains(OverrideKeyword))
                {
                    return "override ";
                }
            }

            return string.Empty;
        }

        public static string Static(this ITypeMemberDefinition typeMemberDefinition)
        {
            return typeMemberDefinition.IsStatic ? "static " : string.Empty;
        }

        public static string Event(this ITypeMemberDefinition typeMemberDefinition)
        {
            return typeMemberDefinition.Kind == TypeMemberDefinitionKind.Event ? "event " : string.Empty;
        }

        public static string Sealed(this ITypeDefinition typeDefinition)
        {
            return typeDefinition.IsSealed ? "sealed " : string.Empty;
        }

        public static string IsAsync(this ITypeMemberDefinition typeMemberDefinition)
        {
            return typeMemberDefinition.IsAsync ? "async " : string.Empty;
        }

        public static string IsRefParameter(this IParameterDefinition typeMemberDefinition)
        {
            // Out parameters are also by-reference, so they are excluded here and left to
            // IsOutParameter; otherwise both "ref " and "out " would be written.
            return typeMemberDefinition.IsByReference && !typeMemberDefinition.IsOutput ? "ref " : string.Empty;
        }
        public static string IsOutParameter(this IParameterDefinition typeMemberDefinition)
        {
            return typeMemberDefinition.IsOutput ? "out " : string.Empty;
        }

        public static string IsExtensionParameter(this IParameterDefinition typeMemberDefinition, int index)
        {
            // "this " is written only for the first parameter (index 0) of an extension member.
            return typeMemberDefinition.DeclaringMember.IsExtension && index == 0 ? "this " : string.Empty;
        }

        public static string Access(this TypeMemberAccess typeMemberDefinition)
        {
            // Any access value not listed, such as one with no keyword, produces an empty string.
            return typeMemberDefinition switch
            {
                TypeMemberAccess.Private => "private ",
                TypeMemberAccess.ProtectedInternal => "protected internal ",
                TypeMemberAccess.Internal => "internal ",
                TypeMemberAccess.Protected => "protected ",
                TypeMemberAccess.Public => "public ",
                _ => string.Empty
            };
        }

        public static string Access(this ITypeDefinition typeDefinition)
        {
            return typeDefinition.Access switch
            {
                TypeAccess.Private => "private ",
                TypeAccess.ProtectedInternal => "protected internal ",
                TypeAccess.Internal => "internal ",
                TypeAccess.Protected => "protected ",
                TypeAccess.Public => "public ",
                _ => string.Empty
            };
        }

        public static string Obsolete(this ITypeMemberDefinition typeMemberDefinition)
        {
            // The attribute ends with a newline rather than a space, so the declaration continues
            // on the next line.
            return typeMemberDefinition.IsObsolete ? "[Obsolete]" + Endl : "";
        }

        /// <summary>
        /// An accessor modifier is written only when it differs from the property's own access. For
        /// example, a public property with a private setter gives "private " for the setter and ""
        /// for the getter.
        /// </summary>
        public static string PropertyAccess(this ITypeMemberDefinition typeMemberDefinition, bool isSetter = false)
        {
            if (isSetter)
            {
                return typeMemberDefinition.Access == typeMemberDefinition.SetterAccess ? string.Empty : Access(typeMemberDefinition.SetterAccess);
            }
            return typeMemberDefinition.Access == typeMemberDefinition.GetterAccess ? string.Empty : Access(typeMemberDefinition.GetterAccess);
        }

        public static bool IsValid(this TypeMemberAccess typeMemberDefinition)
        {
            // Every access level other than Private is accepted, including Protected and Internal.
            return typeMemberDefinition != TypeMemberAccess.Private;
        }

        public static string BaseType(this ITypeReferenceCollection typeReferences)
        {
            // No base list is written for a null or empty collection, or for a single type on the
            // excluded list.
            if (typeReferences is null || !typeReferences.Any() || (typeReferences.Count == 1 && TypeDefinitionConstants.TypeDefinitionExcludedBaseTypes.Contains(TypeName(typeReferences[0]))))
            {
                return string.Empty;
            }

            var baseTypes = new StringBuilder();
            baseTypes.Append(':');
            foreach (var typeReference in typeReferences)
            {
                // This uses the ITypeReference overload, so names are not shortened and void is
                // still mapped.
                var baseType = TypeName(typeReference);
                if (!TypeDefinitionConstants.TypeDefinitionExcludedBaseTypes.Contains(baseType))
                {
                    baseTypes.Append($"{TypeName(typeReference)}, ");
                }
            }

            // For the types A and B, with A excluded, ":B, " is trimmed to ":B," and then to ":B".
            return baseTypes.ToString().Trim().Trim(',');
        }
        
        public static string WrapNamespace(this string fullyQualifiedNamespace, string code)
        {
            if (string.IsNullOrEmpty(fullyQualifiedNamespace))
            {
                return code;
            }

            // The parts are wrapped from innermost to outermost. For "A.B", the code is first
            // wrapped in "namespace B{...}", and that block is then wrapped in "namespace A{...}".
            var namespaces = fullyQualifiedNamespace.Split('.');
            foreach (var ns in Enumerable.Reverse(namespaces))
            {
                code = $"namespace {ns}{{{Endl} {code}}}{Endl}";
            }

            return code;
        }
    }
}
