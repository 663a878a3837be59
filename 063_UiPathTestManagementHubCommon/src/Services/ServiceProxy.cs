/*
 * Holds a single service instance and exposes it unchanged through Service.
 */
namespace UiPath.TestManagementHub.Common.Services;

public class ServiceProxy<T>(T desiredService) : IServiceProxy<T>
{
    public T Service { get; } = desiredService;
}
