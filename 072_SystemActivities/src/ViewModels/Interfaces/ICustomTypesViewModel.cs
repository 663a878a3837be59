/*
 * Refreshes custom types asynchronously with the given options, returning a result object.
 */
using System.Activities.ViewModels.Entities;
using System.Threading.Tasks;

namespace System.Activities.ViewModels.Interfaces;

public interface ICustomTypesViewModel
{
    ValueTask<RefreshCustomTypesResult> RefreshCustomTypesAsync(RefreshCustomTypesOptions refreshCustomTypesOptions);
}
