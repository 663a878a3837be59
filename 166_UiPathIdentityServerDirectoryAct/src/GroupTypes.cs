/*
 * Bit flags of a group's groupType attribute, decoded by GetGroupType.
 */
namespace UiPath.IdentityServer.Directory.Active;

[Flags]
public enum GroupTypes : long
{
    Unknown = 0,
    BuiltIn = 1 << 0,
    Global = 1 << 1,
    DomainLocal = 1 << 2,
    Universal = 1 << 3,
    Security = 1L << 31
}
