/*
 * Reports, through one read-only flag, whether the environment is 64-bit.
 */
namespace UiPath.Integration.OfficeExtensions.Utils
{
    internal interface IEnvironmentBitnessService
    {
        bool Is64Bit { get; }
    }
}
