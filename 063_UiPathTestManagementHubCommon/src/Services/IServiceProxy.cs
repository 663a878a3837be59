/*
 * Exposes a wrapped service instance; T is covariant, so out-only.
 */
namespace UiPath.TestManagementHub.Common.Services;

using System.Net.Http;

public interface IServiceProxy<out T>
{
    T Service { get; }
}
