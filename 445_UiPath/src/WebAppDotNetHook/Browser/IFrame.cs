using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.WebAppDotNetHook;
using WebAppDotNetHook.Messaging.Forwarding;

namespace WebAppDotNetHook.Browser
{
    /// <summary>
    /// One frame of a browser, as the browser wrapper hands it out; the holder disposes it.
    /// </summary>
    interface IFrame : IDisposable
    {
        IBrowser Browser { get; }

        /// <summary>
        /// The frame id that the browser driver knows this frame by.
        /// </summary>
        double DriverFrameId { get; }

        /// <summary>
        /// The browser runs only this frame: a script may not be moved to another one.
        /// </summary>
        bool IsModeSingleFrame { get; }

        /// <summary>
        /// The browser's own identity of the frame; two wrappers of one frame give equal values.
        /// </summary>
        object GetNativeIdentifier();

        /// <summary>
        /// Null for a top frame.
        /// </summary>
        IFrame GetParent();

        /// <summary>
        /// Runs a script in the frame and gives its result (the script's JSON text as Data) and
        /// the id of the frame that answered. A null timeout waits as long as the browser does.
        /// </summary>
        Task<FrameExecutorResult> ExecuteDriverRequest(string script, TimeSpan? timeout);
    }

    class FrameExecutorResult
    {
        public RequestResultRaw Result { get; }
        public TargetFrameId FrameId { get; }

        public FrameExecutorResult(RequestResultRaw result, TargetFrameId frameId)
        {
            Result = result;
            FrameId = frameId;
        }
    }

    static class FrameExtensions
    {
        /// <summary>
        /// Runs a script and parses its JSON answer as T; a failed run keeps its status, an answer
        /// that does not parse is a Fail.
        /// </summary>
        public static async Task<RequestResult<T>> ExecuteWithType<T>(this IFrame frame, string script)
            where T : class
        {
            FrameExecutorResult executed = await frame.ExecuteDriverRequest(script, null);
            RequestResultRaw raw = executed.Result;
            if (raw.Status != RequestResultCode.Success)
            {
                return new RequestResult<T>(raw.Status);
            }
            return JsonTools.JsonTo(raw.Data as string, out T data)
                ? new RequestResult<T>(data)
                : new RequestResult<T>(RequestResultCode.Fail);
        }
    }

    static class FrameMapping
    {
        /// <summary>
        /// Finds the frame with the driver frame id among all frames of the browser, from the main
        /// frame down. The caller owns the frame found; every other frame visited is disposed.
        /// </summary>
        public static IFrame GetFrameFromId(IBrowser browser, double driverFrameId)
        {
            var pending = new Queue<IFrame>();
            IFrame main = browser.GetMainFrame();
            if (main != null)
            {
                pending.Enqueue(main);
            }
            while (pending.Count > 0)
            {
                IFrame frame = pending.Dequeue();
                if (frame.DriverFrameId == driverFrameId)
                {
                    foreach (IFrame other in pending)
                    {
                        other.Dispose();
                    }
                    return frame;
                }
                foreach (IFrame child in browser.GetFrames(frame))
                {
                    pending.Enqueue(child);
                }
                frame.Dispose();
            }
            return null;
        }
    }
}
