/*
 * IPC contract for asking which features this Studio process supports.
 */
using System.Threading.Tasks;

namespace UiPath.Studio.Interop.Shared
{
    public interface IStudioInteropService
    {
        Task<string[]> GetFeatures();
    }
}
