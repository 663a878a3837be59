/*
 * Decides whether a drop is accepted and handles it; the overlay title, subtitle and accepted
 * extensions default to empty.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace System.Activities.ViewModels.Interfaces
{
    public interface IDragAndDropHandler
    {
        bool CanAccept(IDragDropArgs args);
        Task HandleDropAsync(IDragDropArgs args);

        string DropOverlayTitle => string.Empty;

        string DropOverlaySubtitle => string.Empty;

        IReadOnlyList<string> AcceptedExtensions => Array.Empty<string>();
    }
}
