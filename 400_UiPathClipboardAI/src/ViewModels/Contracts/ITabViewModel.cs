/*
 * Tab with an id, a header, change tracking through HasChanges and Changed, IsValid validation,
 * and async saving.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace UiPath.ClipboardAI.ViewModels.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface ITabViewModel
    {
        event EventHandler Changed;

        int Id { get; }

        string Header { get; }

        bool HasChanges { get; }

        Task SaveAsync();

        bool IsValid();
    }
}
