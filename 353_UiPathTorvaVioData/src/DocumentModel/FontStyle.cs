using System;

namespace UiPath.TorvaVio.Data.DocumentModel
{
    /// <summary>
    /// Flags: values combine bitwise, for example Bold | Italic = 6. None (0) is distinct from
    /// Normal (1).
    /// </summary>
    [Flags]
    internal enum FontStyle
    {
        None = 0,
        Normal = 1,
        Bold = 2,
        Italic = 4,
        Underlined = 8,
        // Text written in capital letters only.
        Capital = 16,
        // The names that part 313's tokenizer uses.
        Standard = Normal,
        Underline = Underlined
    }
}
