/*
 * Receives a new file page range through the async UpdateRange method.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Models;

namespace UiPath.ClipboardAI.ViewModels
{
    [ExcludeFromCodeCoverage]
    internal interface IPageSelectionCallback
    {
        Task UpdateRange(FilePageRange filePageRange);
    }
}
