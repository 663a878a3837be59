using System.Windows;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling;

/// <summary>
/// Style composition for the designers: .NET Framework's designer keeps its own helper for this
/// internal, so the plug-in has its own.
/// </summary>
internal static class StyleHelper
{
    /// <summary>
    /// A copy of <paramref name="style"/> (its setters, triggers and resources) that is based on
    /// <paramref name="baseStyle"/>, so the base's values apply where the style sets none. Either
    /// style alone is returned when the other is null.
    /// </summary>
    public static Style BaseStyleOn(Style style, Style baseStyle, System.Type targetType)
    {
        if (style == null)
        {
            return baseStyle;
        }

        if (baseStyle == null || ReferenceEquals(style, baseStyle))
        {
            return style;
        }

        var result = new Style(targetType ?? style.TargetType, baseStyle);
        foreach (var setter in style.Setters)
        {
            result.Setters.Add(setter);
        }

        foreach (var trigger in style.Triggers)
        {
            result.Triggers.Add(trigger);
        }

        foreach (var key in style.Resources.Keys)
        {
            result.Resources[key] = style.Resources[key];
        }

        return result;
    }
}
