/*
 * Declares an async disposal contract whose DisposeAsync returns a plain Task.
 */
using System.Threading.Tasks;

namespace UiPath.Service.Interfaces;

public interface IAsyncDisposable
{
    Task DisposeAsync();
}
