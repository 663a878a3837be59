/*
 * A category attribute whose text is looked up in the Word resources, using the given category as
 * the key.
 */
using System.ComponentModel;
using UiPath.Word.Properties;

namespace UiPath.Word;

[AttributeUsage(AttributeTargets.Property)]
public class LocalizedCategoryAttribute : CategoryAttribute
{
    public LocalizedCategoryAttribute(string category)
        : base(category)
    {
    }

    #region Protected Methods

    protected override string GetLocalizedString(string value)
    {
        // Falls back to the base lookup when the resources have no such key.
        return UiPath_Word.ResourceManager.GetString(value) ?? base.GetLocalizedString(value);
    }

    #endregion
}
