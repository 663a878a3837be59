/*
 * Labels a set of mapping elements with an identifier and a group type. The elements sequence is
 * kept as passed, so a lazy query is re-run on each enumeration.
 */
using System.Collections.Generic;

namespace UiPath.Semantic.Activities.Models;

internal class SchemaMatchingGroup
{
    public SchemaMatchingGroup(string identifier, SchemaMatchingGroupType type, IEnumerable<SchemaMatchingElement> elements)
    {
        Identifier = identifier;
        Type = type;
        Elements = elements;
    }
    
    public string Identifier { get; }
    public SchemaMatchingGroupType Type { get; }
    public IEnumerable<SchemaMatchingElement> Elements { get; }

    public override string ToString() => $"{nameof(Identifier)}={Identifier}, {nameof(Type)}={Type}";
}
