/*
 * Immutable pair of total and available physical memory, compared by value.
 */
namespace UiPath.Robot.Core
{
    public record SystemResourceUsage(ulong TotalPhysicalMemory, ulong AvailablePhysicalMemory);
}
