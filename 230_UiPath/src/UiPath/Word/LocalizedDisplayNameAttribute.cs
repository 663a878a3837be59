/*
 * A display name attribute for properties and fields whose text comes from the Word resources.
 */
using System.ComponentModel;
using UiPath.Word.Properties;

namespace UiPath.Word;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class LocalizedDisplayNameAttribute : DisplayNameAttribute
{
    public LocalizedDisplayNameAttribute(string displayName) : base(displayName)
    {
    }

    /// <summary>
    /// The given display name is the resource key, and a missing key falls back to that name
    /// itself.
    /// </summary>
    public override string DisplayName =>
        UiPath_Word.ResourceManager.GetString(DisplayNameValue) ?? base.DisplayName;
}
