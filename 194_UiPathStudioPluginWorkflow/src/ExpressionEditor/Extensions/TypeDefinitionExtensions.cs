/*
 * Turns Actipro .NET reflection definitions into pieces of C# declaration text, such as a member's
 * modifiers, name and return type or a type's base list, so callers can join them into source-like
 * signatures. Each modifier helper returns its keyword with one trailing space, or an empty string
 * when it doesn't apply, so results concatenate without extra spacing checks. WrapNamespace then
 * nests the finished code in one namespace block per dotted segment.
 */
using System;
using System.Linq;
using System.Text;
using ActiproSoftware.Text.Languages.DotNet;
using ActiproSoftware.Text.Languages.DotNet.Reflection;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.Extensions;

internal static class TypeDefinitionExtensions
{
    /// <summary>
    /// Line break used after [Obsolete] and inside the namespace wrappers; it follows the running
    /// platform's newline.
    /// </summary>
    private static readonly string Endl = Environment.NewLine;
    public static string Abstract(this ITypeMemberDefinition typeMemberDefinition)
    {
        return !typeMemberDefinition.IsAbstract ? string.Empty : "abstract ";
    }

    public static string Abstract(this ITypeDefinition typeDef)
    {
        return !typeDef.IsAbstract ? string.Empty : "abstract ";
    }

    public static string IsStatic(this ITypeDefinition typeDef)
    {
        return !typeDef.IsExtension ? string.Empty : "static ";
    }

    /// <summary>
    /// Void becomes the keyword; any other reference keeps its full qualified text, except that a
    /// generic name loses its namespace while its type arguments keep theirs.
    /// </summary>
    public static string TypeName(this ITypeReference typeReference)
    {
        if (typeReference.QualifiedName.ToString() == "global::System.Void")
            return "void";
        var typeName = typeReference.QualifiedName.TypeName();
        return typeName;
    }

    /// <summary>
    /// Renders a definition with simple names throughout, so the type and any generic arguments
    /// appear without their namespaces.
    /// </summary>
    public static string TypeName(this ITypeDefinition typeDefinition)
    {
        return typeDefinition.QualifiedName.TypeName(true);
    }

    /// <summary>
    /// The last identifier is the simple name; Last throws if Identifiers is empty, and a null last
    /// identifier falls back to the whole qualified name.
    /// </summary>
    public static string TypeName(this IQualifiedName qualifiedNameReference, bool forwardSimpleName = false)
    {
        var lastIdentifier = qualifiedNameReference.Identifiers.Last();
        if (lastIdentifier == null)
            return qualifiedNameReference.ToString();
        // Each argument is rendered recursively with the same flag and followed by a comma, then
        // the final comma is trimmed, so Dictionary with String and Int32 becomes
        // "Dictionary<String,Int32>" when the flag is true; the outer name is always the simple
        // one here.
        if (lastIdentifier.HasTypeArguments)
        {
            var stringBuilder = new StringBuilder(lastIdentifier.Text + "<");
            foreach (var argument in lastIdentifier.TypeArguments)
            {
                stringBuilder.Append(argument.TypeName(forwardSimpleName));
                stringBuilder.Append(',');
            }

            return stringBuilder.ToString().Trim(',') + ">";
        }

        // Non-generic case: the flag picks between the full qualified text and the last identifier
        // alone.
        return !forwardSimpleName ? qualifiedNameReference.ToString() : lastIdentifier.Text;
    }
    /// <summary>
    /// Constructors take the declaring type's name; other members get their name plus type
    /// parameter names, e.g. "Select&lt;TSource,TResult," before the trailing comma is trimmed.
    /// </summary>
    public static string TypeName(this ITypeMemberDefinition typeReference)
    {
        if (typeReference.Kind == TypeMemberDefinitionKind.Constructor)
        {
            var typeName = typeReference.DeclaringType.Name;
            // A generic type's metadata name carries an arity suffix, so "Dictionary`2" becomes
            // "Dictionary" as the constructor name. A type nested in a generic type has no suffix.
            var aritySuffix = typeName.IndexOf('`');
            return !typeReference.DeclaringType.IsGenericType || aritySuffix < 0 ? typeName : typeName.Substring(0, aritySuffix);
        }

        if (typeReference.TypeParameters.Count == 0)
            return typeReference.Name;
        var stringBuilder = new StringBuilder(typeReference.Name + "<");
        foreach (var typeArgument in typeReference.TypeParameters)
            stringBuilder.Append($"{typeArgument.Name},");

        return stringBuilder.ToString().Trim(',') + ">";
    }

    /// <summary>
    /// Constructors get no return type, so the signature shows none; void is printed as its
    /// keyword.
    /// </summary>
    public static string ReturnType(this ITypeMemberDefinition typeReference)
    {
        if (typeReference.Kind == TypeMemberDefinitionKind.Constructor)
        {
            return string.Empty;
        }

        if (typeReference.ReturnType.QualifiedName.ToString() == "global::System.Void")
            return "void";
        var simpleName = typeReference.ReturnType.QualifiedName.Identifiers.Last();
        // A non-generic return type, or one where no type argument has an ElementName, keeps its
        // full qualified text; other generic return types are rendered with simple names.
        if (simpleName == null || simpleName.TypeArguments.Count == 0 ||
            simpleName.TypeArguments.All(x => x.ElementName == null))
            return typeReference.ReturnType.QualifiedName.ToString();
        var typeName = typeReference.ReturnType.QualifiedName.TypeName(true);
        return typeName;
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
        return !typeMemberDefinition.IsVirtual ? string.Empty : "virtual ";
    }

    public static string Static(this ITypeMemberDefinition typeMemberDefinition)
    {
        return !typeMemberDefinition.IsStatic ? string.Empty : "static ";
    }

    public static string Event(this ITypeMemberDefinition typeMemberDefinition)
    {
        return typeMemberDefinition.Kind != TypeMemberDefinitionKind.Event ? string.Empty : "event ";
    }

    public static string Sealed(this ITypeDefinition typeDefinition)
    {
        return !typeDefinition.IsSealed ? string.Empty : "sealed ";
    }

    public static string IsAsync(this ITypeMemberDefinition typeMemberDefinition)
    {
        return !typeMemberDefinition.IsAsync ? string.Empty : "async ";
    }

    /// <summary>
    /// By-reference parameters that are also output parameters are excluded here, since
    /// IsOutParameter gives them "out "; this keeps both prefixes from appearing together.
    /// </summary>
    public static string IsRefParameter(this IParameterDefinition typeMemberDefinition)
    {
        return !typeMemberDefinition.IsByReference || typeMemberDefinition.IsOutput ? string.Empty : "ref ";
    }

    public static string IsOutParameter(this IParameterDefinition typeMemberDefinition)
    {
        return !typeMemberDefinition.IsOutput ? string.Empty : "out ";
    }

    /// <summary>
    /// Only the first parameter, at index 0, of an extension method receives "this ".
    /// </summary>
    public static string IsExtensionParameter(this IParameterDefinition typeMemberDefinition, int index)
    {
        return !typeMemberDefinition.DeclaringMember.IsExtension || index != 0 ? string.Empty : "this ";
    }

    public static string Access(this TypeMemberAccess typeMemberDefinition)
    {
        switch (typeMemberDefinition)
        {
            case TypeMemberAccess.Private:
                return "private ";
            case TypeMemberAccess.Protected:
                return "protected ";
            case TypeMemberAccess.ProtectedInternal:
                return "protected internal ";
            case TypeMemberAccess.Internal:
                return "internal ";
            case TypeMemberAccess.Public:
                return "public ";
            default:
                return string.Empty;
        }
    }

    public static string Access(this ITypeDefinition typeDefinition)
    {
        switch (typeDefinition.Access)
        {
            case TypeAccess.Private:
                return "private ";
            case TypeAccess.Protected:
                return "protected ";
            case TypeAccess.ProtectedInternal:
                return "protected internal ";
            case TypeAccess.Internal:
                return "internal ";
            case TypeAccess.Public:
                return "public ";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Returns the attribute followed by a line break so the declaration itself starts on the next
    /// line.
    /// </summary>
    public static string Obsolete(this ITypeMemberDefinition typeMemberDefinition)
    {
        return typeMemberDefinition.IsObsolete ? "[Obsolete]" + Endl : "";
    }

    /// <summary>
    /// Gives an accessor modifier only when it differs from the property's own access: a public
    /// property with a private setter returns "private " for isSetter true and an empty string for
    /// the getter.
    /// </summary>
    public static string PropertyAccess(this ITypeMemberDefinition typeMemberDefinition, bool isSetter = false)
    {
        if (isSetter)
        {
            return typeMemberDefinition.Access == typeMemberDefinition.SetterAccess ? string.Empty :
                Access(typeMemberDefinition.SetterAccess);
        }

        return typeMemberDefinition.Access == typeMemberDefinition.GetterAccess ? string.Empty :
            Access(typeMemberDefinition.GetterAccess);
    }

    /// <summary>
    /// User defined methods or methodsthat are in packages are public or internal
    /// This can be extended to private protected and protected classes
    /// </summary>
    /// <param name="typeMemberDefinition"></param>
    /// <returns></returns>
    public static bool IsValid(this TypeMemberAccess typeMemberDefinition)
    {
        return typeMemberDefinition == TypeMemberAccess.Public || typeMemberDefinition == TypeMemberAccess.Internal;
    }

    /// <summary>
    /// Builds a base list such as ":Base, IFoo" by appending each name with ", ", skipping excluded
    /// names, then trimming the trailing space and comma; null, empty, or a lone Object or
    /// ValueType gives an empty string.
    /// </summary>
    public static string BaseType(this ITypeReferenceCollection typeReferences)
    {
        if (typeReferences == null || typeReferences.Count == 0 || (typeReferences.Count == 1 && CodedWorkflows.TypeDefinitionConstants.TypeDefinitionExcludedBaseTypes.Contains(typeReferences[0].TypeName())))
            return string.Empty;
        var stringBuilder = new StringBuilder();
        stringBuilder.Append(':');
        foreach (var typeReference in typeReferences)
        {
            var typeName = typeReference.TypeName();
            if (CodedWorkflows.TypeDefinitionConstants.TypeDefinitionExcludedBaseTypes.Contains(typeName))
                continue;
            stringBuilder.Append($"{typeReference.TypeName()}, ");
        }

        return stringBuilder.ToString().Trim().Trim(',');
    }

    /// <summary>
    /// A null or empty namespace returns the code unwrapped.
    /// </summary>
    public static string WrapNamespace(this string fullyQualifiedNamespace, string code)
    {
        if (string.IsNullOrEmpty(fullyQualifiedNamespace))
            return code;
        // Segments are applied innermost first, so "A.B" first wraps the code in namespace B and
        // then wraps that in namespace A, leaving A as the outer block.
        foreach (var nameSpace in Enumerable.Reverse(fullyQualifiedNamespace.Split('.')))
            code = $"namespace {nameSpace}{{{Endl} {code}}}{Endl}";
        return code;
    }
}
