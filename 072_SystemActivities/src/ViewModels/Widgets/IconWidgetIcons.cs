/*
 * Icon name constants, each equal to its own identifier, e.g. StringIcon is "StringIcon". Since
 * the values come from nameof, renaming a constant changes the string that consumers match on.
 */
namespace System.Activities.ViewModels.Widgets
{
    public sealed class IconWidgetIcons
    {
        public const string DataTableIcon = nameof(DataTableIcon);
        public const string BooleanIcon = nameof(BooleanIcon);
        public const string JsonIcon = nameof(JsonIcon);
        public const string ObjectIcon = nameof(ObjectIcon);
        public const string MethodIcon = nameof(MethodIcon);
        public const string DoubleIcon = nameof(DoubleIcon);
        public const string IntegerIcon = nameof(IntegerIcon);
        public const string ArrayIcon = nameof(ArrayIcon);
        public const string StringIcon = nameof(StringIcon);
        public const string KeyIcon = nameof(KeyIcon);
        public const string DictionaryIcon = nameof(DictionaryIcon);
    }
}
