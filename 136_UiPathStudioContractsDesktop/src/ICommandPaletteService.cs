using System;

namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>The studio's command palette: opened on one of its commands, and telling when it closes.</summary>
    public interface ICommandPaletteService
    {
        event EventHandler<CloseEventArgs> Closed;

        /// <summary>Opens the palette on the command with that id, handing it the context (such as a search context).</summary>
        void OpenCommandPalette(string commandId, object context);
    }
}
