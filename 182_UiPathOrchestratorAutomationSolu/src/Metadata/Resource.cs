/*
 * Metadata that describes a resource: a version entry plus one Spec per property.
 */
using UiPath.Orchestrator.AutomationSolutions.Resources;

namespace UiPath.Orchestrator.AutomationSolutions.Metadata;

public class Resource
{
    public Version Version { get; set; }
    public List<Spec> Spec { get; set; }
}

public class Version
{
    public string Uri { get; set; }
    public string Info { get; set; }
    public bool IsCurrent { get; set; }
}

/// <summary>
/// Its fields match the attributes on the resource DTOs: type and enum symbols, editability,
/// required flag and regular expression.
/// </summary>
public class Spec
{
    public string Property { get; set; }

    public string Type { get; set; }

    public string[] Symbols { get; set; }
    public Editable Editable { get; set; }
    public bool Required { get; set; }
    public string RegularExpression { get; set; }
}
