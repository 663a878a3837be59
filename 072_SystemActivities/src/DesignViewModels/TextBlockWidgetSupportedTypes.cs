/*
 * Lowercase string constants for text block levels and link underline modes, fitting the
 * string-typed Level and LinkUnderline properties of TextBlockWidget.
 */
namespace System.Activities.DesignViewModels;

public static class TextBlockWidgetLevel
{
    public const string Info = "info";
    public const string Warning = "warning";
    public const string Error = "error";
    public const string Experimental = "experimental";
}

public static class TextBlockWidgetLinkUnderline
{
    public const string Never = "never";
    public const string Hover = "hover";
    public const string Always = "always";
}
