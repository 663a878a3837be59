/*
 * Fills click point information into the elements of a DOM cache.
 */
using System.Threading.Tasks;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    internal interface IDOMClickPointInfoService
    {
        Task FillClickPointsAsync(DOMCache cache);
    }
}
