/*
 * Class attribute that tags a resource DTO with the resource kind it represents.
 */
using UiPath.Orchestrator.AutomationSolutions.Resources;

namespace UiPath.Orchestrator.AutomationSolutions;

[AttributeUsage(AttributeTargets.Class)]
public sealed class KindAttribute : Attribute
{
    public KindAttribute(Kind kind)
    {
        Kind = kind;
    }

    public Kind Kind { get; set; }
}
