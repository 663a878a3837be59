using System.ComponentModel;
using UiPath.Word.Properties;

namespace UiPath.Word;

/// <summary>
///     Allows usage of localized descriptions in plugins
/// </summary>
public class LocalizedDescriptionAttribute : DescriptionAttribute
{
    public LocalizedDescriptionAttribute(string displayName) : base(displayName)
    {
    }

    /// <summary>
    /// The constructor argument is a resource key, and the key itself is returned when no resource
    /// matches.
    /// </summary>
    public override string Description =>
        UiPath_Word.ResourceManager.GetString(DescriptionValue) ?? base.Description;
}
