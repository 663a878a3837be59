/*
 * Reports whether the current process, not the operating system, is 64-bit.
 */
using System;

namespace UiPath.Integration.OfficeExtensions.Utils
{
    internal class EnvironmentBitnessService : IEnvironmentBitnessService
    {
        public bool Is64Bit => Environment.Is64BitProcess;
    }
}
