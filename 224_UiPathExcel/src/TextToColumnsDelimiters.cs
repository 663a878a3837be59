using System;

namespace UiPath.Excel
{
    /// <summary>
    /// A flags enum, so several delimiters combine, for example Tab | Comma = 5.
    /// </summary>
    [Flags]
    public enum TextToColumnsDelimiters
    {
        None = 0,
        Tab = 1,
        Semicolon = 2,
        Comma = 4,
        Space = 8,
        /// <summary>
        /// Other is bit 16; any new delimiter must use 32 or higher to keep the bits distinct.
        /// </summary>
        Other = 16,
        /// <summary>
        /// Every fixed delimiter; Other is left out, as it needs its separator character.
        /// </summary>
        All = Tab | Semicolon | Comma | Space
    }
}
