using System;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// The shell's command palette: the search box over the studio's commands, opened on one of its
    /// command lists (such as "AddActivity") with a context.
    /// </summary>
    public interface ICommandPaletteService
    {
        /// <summary>Raised when the palette closes, with the reason.</summary>
        event EventHandler<CloseEventArgs> Closed;

        void OpenCommandPalette(string commandId, object context);
    }
}
