/*
 * Exposes every value of a given enum type as a XAML binding source, such as a list control's
 * items. Any type that is not an enum is rejected when the extension is constructed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Markup;

namespace UiPath.Studio.Plugin.Workflow.Testing.DataVariation.EntitiesFilters;

[ExcludeFromCodeCoverage]
public class EnumBindingSourceExtension : MarkupExtension
{
    private readonly Type _enumType;

    public EnumBindingSourceExtension(Type enumType)
    {
        if (!enumType.IsEnum)
        {
            throw new ArgumentException($"{enumType} is not enum.");
        }
        _enumType = enumType;
    }

    public override object ProvideValue(IServiceProvider serviceProvider) => Enum.GetValues(_enumType);
}
