// Stand-in for the CV local server's native wrapper: the processor's AVX2 support, read from the
// system, and the computer vision models' controller, whose models are not on this machine.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using UiPath.CVLocalServer.Core;

namespace cpu_wrapper
{
    public static class CPUInfo
    {
        private const int PF_AVX2_INSTRUCTIONS_AVAILABLE = 40;

        /// <summary>Whether the processor runs AVX2 instructions: the flags of /proc/cpuinfo, else Windows' feature query.</summary>
        public static bool AVX2()
        {
            if (File.Exists("/proc/cpuinfo"))
            {
                return File.ReadLines("/proc/cpuinfo")
                    .Where(line => line.StartsWith("flags", StringComparison.Ordinal))
                    .Any(line => line.Split(' ', '\t').Contains("avx2"));
            }

            try
            {
                return IsProcessorFeaturePresent(PF_AVX2_INSTRUCTIONS_AVAILABLE);
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                return false;
            }
        }

        [DllImport("kernel32.dll")]
        private static extern bool IsProcessorFeaturePresent(int processorFeature);
    }

    /// <summary>Runs the computer vision and OCR models on a request's image.</summary>
    public class CVController
    {
        public Task<CVAndOCRResult> Scrape(CVLocalServerInputRequest request)
        {
            if (request?.ImageData == null || request.ImageData.Length == 0)
            {
                throw new ArgumentException("The request has no image.", nameof(request));
            }

            throw new NotSupportedException("The computer vision models are not available on this machine.");
        }
    }
}
