/*
 * Finds unresolved-activity elements in workflow XAML and reports their view-state id references.
 * An element counts when it is in the workflow activities namespace and its local name starts with
 * UnresolvedActivity. A plain text search gives a quick pre-check, while the other methods parse
 * the XAML and walk the element tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace UiPath.Workflow.Operations.Serializer.Services;

internal static class UnresolvedActivityXamlDetector
{
    private const string Sap2010Namespace = "http://schemas.microsoft.com/netfx/2010/xaml/activities/presentation";
    private const string UiNamespace = "http://schemas.uipath.com/workflow/activities";
    private const string UnresolvedActivityLocalName = "UnresolvedActivity";
    private const string IdRefAttributeName = "WorkflowViewState.IdRef";

    internal static readonly XName IdRefName = XName.Get(IdRefAttributeName, Sap2010Namespace);

    public static bool ContainsUnresolvedActivities(string xaml)
    {
        var document = XDocument.Parse(xaml);
        // The whole string is parsed first, so malformed XAML makes XDocument.Parse throw instead
        // of returning false.
        return document.Descendants().Any(IsUnresolvedActivity);
    }

    public static bool FastContainsUnresolvedActivities(string xaml)
    {
        // Ordinal substring search with no parsing, so it matches any namespace prefix followed by
        // this name and also runs on text that would not parse.
        return xaml.IndexOf(":UnresolvedActivity", StringComparison.Ordinal) >= 0;
    }

    public static IReadOnlyList<string> GetUnresolvedActivityIdRefs(string xaml)
    {
        var document = XDocument.Parse(xaml);
        return CollectIdRefs(document.Descendants());
    }

    public static IReadOnlyList<string> GetUnresolvedActivityIdRefs(XElement subtreeRoot)
    {
        // The root is added by hand because Descendants excludes the element it is called on.
        return CollectIdRefs(new[] { subtreeRoot }.Concat(subtreeRoot.Descendants()));
    }

    public static bool IsUnresolvedActivity(XElement element)
    {
        // StartsWith also accepts longer local names that begin with the base name, not only an
        // exact match.
        return element.Name.NamespaceName == UiNamespace
               && element.Name.LocalName.StartsWith(UnresolvedActivityLocalName, StringComparison.Ordinal);
    }

    private static IReadOnlyList<string> CollectIdRefs(IEnumerable<XElement> elements)
    {
        var idRefs = new List<string>();
        foreach (var element in elements)
        {
            if (IsUnresolvedActivity(element))
            {
                // With no IdRef attribute the element's local name is used instead, so each match
                // adds exactly one entry and repeats are kept.
                var idRef = element.Attribute(IdRefName)?.Value ?? element.Name.LocalName;
                idRefs.Add(idRef);
            }
        }
        return idRefs;
    }
}
