/*
 * Result carrying one init-only flag that says whether the view model needs a refresh.
 */
using System.Diagnostics.CodeAnalysis;

namespace System.Activities.ViewModels.Entities
{
    [ExcludeFromCodeCoverage(Justification = "DTO")]
    public sealed class RefreshCustomTypesResult
    {
        public bool ViewModelNeedsRefresh { get; init; }
    }
}
