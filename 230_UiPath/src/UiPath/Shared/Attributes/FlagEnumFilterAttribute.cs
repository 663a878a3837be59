/*
 * Attaches to a property a Selectable value of any type and a FilterOutNone flag that defaults to
 * false.
 */
namespace UiPath.Shared.Attributes;

[AttributeUsage(AttributeTargets.Property)]
internal class FlagEnumFilterAttribute : Attribute
{
    public FlagEnumFilterAttribute(object selectable, bool filterOutNone = false)
    {
        Selectable = selectable;
        FilterOutNone = filterOutNone;
    }

    public bool FilterOutNone { get; }

    public object Selectable { get; }
}
