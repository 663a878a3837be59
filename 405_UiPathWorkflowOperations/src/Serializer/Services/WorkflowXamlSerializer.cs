using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation.Expressions;
using System.Collections;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace UiPath.Workflow.Operations.Serializer.Services;

/// <summary>
/// Writes an activity builder as workflow XAML: the class name, its arguments as members, the
/// expression language, the implementation's imports and references, and the implementation
/// activity with its plain values and text-expression arguments. A save whose markup holds invalid
/// nodes is refused.
/// </summary>
public class WorkflowXamlSerializer
{
    private static readonly XNamespace ActivitiesNs = "http://schemas.microsoft.com/netfx/2009/xaml/activities";
    private static readonly XNamespace XNs = "http://schemas.microsoft.com/winfx/2006/xaml";
    private static readonly XNamespace Sap2010Ns = "http://schemas.microsoft.com/netfx/2010/xaml/activities/presentation";

    private static readonly Dictionary<Type, string> XamlLanguageTypes = new()
    {
        { typeof(string), "String" }, { typeof(bool), "Boolean" }, { typeof(int), "Int32" }, { typeof(long), "Int64" },
        { typeof(double), "Double" }, { typeof(decimal), "Decimal" }, { typeof(object), "Object" }, { typeof(char), "Char" },
        { typeof(byte), "Byte" }, { typeof(short), "Int16" }, { typeof(float), "Single" }, { typeof(TimeSpan), "TimeSpan" },
        { typeof(Uri), "Uri" },
    };

    private readonly IFileSystem _fileSystem;
    private readonly IInvalidXamlNodesFinder _invalidXamlNodesFinder;
    private readonly Encoding _encoding;

    /// <param name="encoding">The files' encoding; null is UTF-8.</param>
    public WorkflowXamlSerializer(IFileSystem fileSystem, IInvalidXamlNodesFinder invalidXamlNodesFinder, Encoding encoding)
    {
        _fileSystem = fileSystem;
        _invalidXamlNodesFinder = invalidXamlNodesFinder;
        _encoding = encoding ?? new UTF8Encoding(false);
    }

    public void SaveToFile(string fileName, ActivityBuilder activityBuilder)
    {
        var xaml = SaveAsString(activityBuilder);
        var invalidNodes = _invalidXamlNodesFinder?.FindInvalidNodes(xaml) ?? Array.Empty<string>();
        if (invalidNodes.Count > 0)
        {
            throw new UnresolvedActivitiesSaveException(fileName, invalidNodes);
        }

        _fileSystem.File.WriteAllText(fileName, xaml, _encoding);
    }

    public string SaveAsString(ActivityBuilder activityBuilder)
    {
        var prefixes = new Dictionary<string, string>();
        var root = new XElement(ActivitiesNs + "Activity", new XAttribute(XNs + "Class", activityBuilder.Name ?? string.Empty));

        var editor = ExpressionActivityEditor.GetExpressionActivityEditor(activityBuilder);
        if (editor != null)
        {
            root.Add(new XAttribute(Sap2010Ns + "ExpressionActivityEditor.ExpressionActivityEditor", editor));
        }

        if (activityBuilder.Properties.Count > 0)
        {
            root.Add(new XElement(XNs + "Members", activityBuilder.Properties.Select(p =>
                new XElement(XNs + "Property", new XAttribute("Name", p.Name), new XAttribute("Type", TypeName(p.Type, prefixes))))));
        }

        var namespaces = TextExpression.GetNamespacesForImplementation(activityBuilder);
        if (namespaces is { Count: > 0 })
        {
            root.Add(new XElement(ActivitiesNs + "TextExpression.NamespacesForImplementation",
                new XElement(XNs + "Array", new XAttribute("Type", "x:String"),
                    namespaces.Distinct().Select(n => new XElement(XNs + "String", n)))));
        }

        var references = TextExpression.GetReferencesForImplementation(activityBuilder);
        if (references is { Count: > 0 })
        {
            root.Add(new XElement(ActivitiesNs + "TextExpression.ReferencesForImplementation",
                new XElement(XNs + "Array", new XAttribute("Type", "AssemblyReference"),
                    references.Select(r => r.ToString()).Where(r => r.Length > 0).Distinct()
                        .Select(r => new XElement(ActivitiesNs + "AssemblyReference", r)))));
        }

        if (activityBuilder.Implementation != null)
        {
            root.Add(ActivityElement(activityBuilder.Implementation, prefixes));
        }

        root.Add(new XAttribute(XNamespace.Xmlns + "x", XNs), new XAttribute(XNamespace.Xmlns + "sap2010", Sap2010Ns));
        foreach (var (clrNamespace, prefix) in prefixes)
        {
            root.Add(new XAttribute(XNamespace.Xmlns + prefix, clrNamespace));
        }

        return new XDocument(root).ToString();
    }

    private static XElement ActivityElement(Activity activity, Dictionary<string, string> prefixes)
    {
        var type = activity.GetType();
        var element = new XElement(Namespace(type, prefixes) + ElementName(type));
        if (type.IsGenericType)
        {
            element.Add(new XAttribute(XNs + "TypeArguments", string.Join(", ", type.GetGenericArguments().Select(t => TypeName(t, prefixes)))));
        }

        foreach (var property in type.GetProperties().Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0))
        {
            var value = property.GetValue(activity);
            var text = value switch
            {
                Argument { Expression: ITextExpression expression } => "[" + expression.ExpressionText + "]",
                Argument { Expression: Literal<string> literal } => literal.Value,
                string s => s,
                Enum or bool or int or long or double or decimal => Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture),
                _ => null,
            };
            if (text != null)
            {
                element.Add(new XAttribute(property.Name, text));
            }
            else if (value is Activity child)
            {
                element.Add(new XElement(element.Name + "." + property.Name, ActivityElement(child, prefixes)));
            }
            else if (value is IEnumerable items and not string && items.OfType<Activity>().ToList() is { Count: > 0 } children)
            {
                element.Add(new XElement(element.Name + "." + property.Name, children.Select(c => ActivityElement(c, prefixes))));
            }
        }

        return element;
    }

    /// <summary>The workflow library's own namespaces are the default XAML namespace.</summary>
    private static bool IsActivitiesType(Type type) =>
        type.Assembly == typeof(Activity).Assembly && type.Namespace?.StartsWith(typeof(Activity).Namespace, StringComparison.Ordinal) == true;

    private static string ElementName(Type type) => type.IsGenericType ? type.Name.Substring(0, type.Name.IndexOf('`')) : type.Name;

    private static XNamespace Namespace(Type type, Dictionary<string, string> prefixes)
    {
        if (IsActivitiesType(type))
        {
            return ActivitiesNs;
        }

        var clrNamespace = $"clr-namespace:{type.Namespace};assembly={type.Assembly.GetName().Name}";
        if (!prefixes.ContainsKey(clrNamespace))
        {
            prefixes[clrNamespace] = "ns" + prefixes.Count;
        }

        return clrNamespace;
    }

    /// <summary>A type as XAML names it: x: for the language's own types, e.g. InArgument(x:String).</summary>
    private static string TypeName(Type type, Dictionary<string, string> prefixes)
    {
        if (XamlLanguageTypes.TryGetValue(type, out var languageName))
        {
            return "x:" + languageName;
        }

        var name = IsActivitiesType(type) ? ElementName(type) : $"{PrefixOf(type, prefixes)}:{ElementName(type)}";
        return type.IsGenericType ? $"{name}({string.Join(", ", type.GetGenericArguments().Select(t => TypeName(t, prefixes)))})" : name;
    }

    private static string PrefixOf(Type type, Dictionary<string, string> prefixes)
    {
        Namespace(type, prefixes);
        return prefixes[$"clr-namespace:{type.Namespace};assembly={type.Assembly.GetName().Name}"];
    }
}
