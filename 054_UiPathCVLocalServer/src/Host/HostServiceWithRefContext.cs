/*
 * Serves computer-vision scrape requests over IPC and tracks activity so the host can close when
 * idle. Each scrape first checks AVX2 support, then creates the controller on first use and holds
 * a RefContext while it runs. The RefContext counts active work and restarts a shared stopwatch.
 * Large images arrive in parts that are buffered in a shared static list, joined by Id when the
 * final part comes, and then scraped as one request. IsIdle reads the same counter and stopwatch
 * under the shared lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using UiPath.CoreIpc;
using UiPath.CVLocalServer.Core;
using cpu_wrapper;
using UiPath.CVLocalServer.Shared;
using System.Linq;
using System.IO;
#nullable enable

namespace UiPath.CVLocalServer.Host;

internal abstract class HostServiceWithRefContext : IHostService
{
    /// <summary>
    /// Caches the AVX2 check; it is null until the first scrape, then stays fixed for the life of
    /// the process.
    /// </summary>
    private static bool? _validateCpuResponse = null;
    /// <summary>
    /// Marks one scrape as in progress for its lifetime. Both creating and disposing it restart the
    /// idle stopwatch, so idle time counts from the last start or end of any scrape.
    /// </summary>
    internal class RefContext : IDisposable
    {
        public RefContext()
        {
            lock (s_syncObject)
            {
                s_sRefCount++;
                s_idleStopwatch.Restart();
            }
        }


        public void Dispose()
        {
            lock (s_syncObject)
            {
                s_idleStopwatch.Restart();
                s_sRefCount--;
            }
        }
    }

    /// <summary>
    /// With this one-minute threshold, a host whose last scrape ended 70 seconds ago and has no
    /// scrape running reports idle.
    /// </summary>
    private static readonly TimeSpan s_autoCloseIdleTime = TimeSpan.FromMinutes(1);
    private static readonly Stopwatch s_idleStopwatch = Stopwatch.StartNew();
    private static readonly object s_syncObject = new();
    private const int ShutdownExitCode = 1;
    /// <summary>
    /// Number of live RefContext instances, read and written only under s_syncObject.
    /// </summary>
    private static int s_sRefCount;
    /// <summary>
    /// Created on the first accepted scrape and then reused; the service is registered as a
    /// singleton, so one controller serves every call.
    /// </summary>
    private CVController? _cvController;
    /// <summary>
    /// Parts of split images from any client, held until the final part for their Id arrives.
    /// </summary>
    private static readonly List<CVLocalServerInputSplitRequest> s_splitRequests = new List<CVLocalServerInputSplitRequest>();

    public async Task<CVAndOCRResult> ScrapeAsync(CVLocalServerInputRequest cvLocalServerInputRequest)
    {
        // This check runs before the RefContext is created, so a rejected request does not reset
        // the idle clock; it returns an error result instead of throwing.
        if (IsCpuValid() != true)
        {
            return new CVAndOCRResult { Error = LocalServerError.InvalidCpu };
        }
        InitializeCVController();
        using var _ = new RefContext();
        try
        {
            // Failures are logged and rethrown: cancellation at information level, anything else
            // as an error.
            return await _cvController!.Scrape(cvLocalServerInputRequest);
        }
        catch (OperationCanceledException ex)
        {
            Trace.TraceInformation(ex.ToString());
            throw;
        }
        catch (Exception ex)
        {
            Trace.TraceError(ex.ToString());
            throw;
        }
    }

    private static bool? IsCpuValid() 
    {
        if(_validateCpuResponse is null)
            _validateCpuResponse = CPUInfo.AVX2();
        
        return _validateCpuResponse;
    }

    private void InitializeCVController() => _cvController ??= new();

    public Task Shutdown()
    {
        // Ends the process at once with exit code 1; Environment.Exit does not return, so the
        // return line is not reached.
        Environment.Exit(ShutdownExitCode);
        return Task.CompletedTask;
    }

    public Task<bool> Ping()
    {
        return Task.FromResult(true);
    }

    public static bool IsIdle()
    {
        // True only when more than a minute has passed since the last scrape started or ended, and
        // no scrape is running.
        lock (s_syncObject) return s_idleStopwatch.Elapsed > s_autoCloseIdleTime && s_sRefCount <= 0;
    }

    public Task InitDependencies(string[] paths)
    {
        // Replaces the resolver's search paths with the given ones plus the current directory,
        // dropping the paths set at launch.
        AssemblyResolver.Init(paths.Concat(new[] { Path.Combine(new[] { Directory.GetCurrentDirectory() }) }).ToArray());

        return Task.CompletedTask;
    }

    public Task SendScrapeRequestAsync(CVLocalServerInputSplitRequest cvLocalServerInputSplitRequest)
    {
        lock (s_syncObject)
        {
            // Only buffers the part; nothing is checked until the final part arrives.
            s_splitRequests.Add(cvLocalServerInputSplitRequest);
        }

        return Task.CompletedTask;
    }

    public Task<CVAndOCRResult> ScrapeAsyncSplit(CVLocalServerInputSplitRequest cvLocalServerInputSplitRequest)
    {
        // The client sends every part but the last through SendScrapeRequestAsync; the last one
        // comes with this call and joins them.
        SendScrapeRequestAsync(cvLocalServerInputSplitRequest);
        // The final part must already be in the buffer here, because CreateRequestFromSplit counts
        // the buffered parts by Id.
        var cvLocalServerInputRequest = CreateRequestFromSplit(cvLocalServerInputSplitRequest);
        return ScrapeAsync(cvLocalServerInputRequest);
    }

    public static CVLocalServerInputRequest CreateRequestFromSplit(CVLocalServerInputSplitRequest splitRequest)
    {
        lock (s_syncObject)
        {
            // Parts are matched by Id and sorted by Part, so they may arrive in any order.
            var splitRequests = s_splitRequests.Where(s => s.Id == splitRequest.Id).OrderBy(s => s.Part).ToList();

            // A missing or duplicate part changes the count and throws. The parts for this Id then
            // stay buffered, since removal happens only on success.
            if (splitRequests.Count != splitRequest.NumberOfSplits)
                throw new ArgumentException("Invalid number of split requests");

            var inputRequest = new CVLocalServerInputRequest
            {
                DetectCells = splitRequest.DetectCells,
                DetectTables = splitRequest.DetectTables,
                DetectControls = splitRequest.DetectControls,
                DetectRelations = splitRequest.DetectRelations,
                DetectEdgeTables = splitRequest.DetectEdgeTables,
                DetectOCR = splitRequest.DetectOCR,
                ImageDataLength = splitRequest.FullImageDataLenth,
                ImageData = new byte[splitRequest.FullImageDataLenth]
            };

            // The array allocated above is replaced by the first part's bytes, and each later part
            // is appended in Part order. For example, parts of 1000, 1000 and 500 bytes give 2500
            // bytes, which must equal FullImageDataLenth.
            inputRequest.ImageData = splitRequests.First().ImageDataSplit;

            foreach (var split in splitRequests.Skip(1))
            {
                inputRequest.ImageData = inputRequest.ImageData.Concat(split.ImageDataSplit).ToArray();
            }

            if (inputRequest.ImageDataLength != inputRequest.ImageData.Length)
                throw new ArgumentException("ImageData bytes missing");

            // Clears this Id's parts, so a later request that reuses the Id starts empty.
            s_splitRequests.RemoveAll(s => s.Id == splitRequest.Id);

            return inputRequest;
        }
    }
}
