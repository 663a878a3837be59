using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.WebAppDotNetHook;
using WebAppDotNetHook.Browser;
using WebAppDotNetHook.Messaging;
using WebAppDotNetHook.Messaging.Forwarding;
using WebAppDotNetHook.Shared;

namespace Enterprise.Tests.P445
{
    /// <summary>
    /// A browser of frames in memory: each frame answers the requests it gets through its own
    /// function, from the request JSON that the wrapped script carries.
    /// </summary>
    internal sealed class FakeBrowser : IBrowser
    {
        public List<FakeFrame> Frames { get; } = new List<FakeFrame>();

        public FakeFrame Add(double driverFrameId, FakeFrame parent = null, int idxInParent = -1)
        {
            var frame = new FakeFrame(this, driverFrameId, parent, idxInParent);
            Frames.Add(frame);
            return frame;
        }

        public string Id => "fake";
        public nint BrowserWindow => 0;
        public IVisual VisualElement => null;
        public bool IsActive() => true;
        public bool SetFocus() => true;
        public RequestResultCode IsLoading(out bool isLoading) { isLoading = false; return RequestResultCode.Success; }
        public RequestResultCode GetTitle(out string title) { title = ""; return RequestResultCode.Success; }
        public RequestResultCode GetURL(out string url) { url = ""; return RequestResultCode.Success; }
        public IFrame GetMainFrame() => Frames.FirstOrDefault(f => f.Parent == null);
        public IFrame GetFrameByIdentifier(FrameIdentifier id) => null;
        public List<IFrame> GetFrames(IFrame parentFrame = null) =>
            Frames.Where(f => f.Parent == parentFrame).Cast<IFrame>().ToList();
    }

    internal sealed class FakeFrame : IFrame
    {
        private readonly FakeBrowser _browser;

        public FakeFrame(FakeBrowser browser, double driverFrameId, FakeFrame parent, int idxInParent)
        {
            _browser = browser;
            DriverFrameId = driverFrameId;
            Parent = parent;
            IdxInParent = idxInParent;
        }

        public FakeFrame Parent { get; }
        public int IdxInParent { get; }
        public bool SingleFrame { get; set; }
        public TimeSpan Delay { get; set; }
        public int DisposeCount { get; private set; }

        /// <summary>
        /// The request JSON of each driver request this frame ran, in order.
        /// </summary>
        public List<string> Requests { get; } = new List<string>();

        /// <summary>
        /// Answers a request JSON with the script's result.
        /// </summary>
        public Func<string, RequestResultRaw> Answer { get; set; } = _ => new RequestResultRaw(RequestResultCode.Success, "{}");

        public IBrowser Browser => _browser;
        public double DriverFrameId { get; }
        public bool IsModeSingleFrame => SingleFrame;
        public object GetNativeIdentifier() => DriverFrameId;
        public IFrame GetParent() => Parent;
        public void Dispose() => DisposeCount++;

        public async Task<FrameExecutorResult> ExecuteDriverRequest(string script, TimeSpan? timeout)
        {
            var frameId = new TargetFrameId { FrameId = DriverFrameId };
            if (script == CodeGenScripts.FrameGetIdxInParent)
            {
                return new FrameExecutorResult(new RequestResultRaw(RequestResultCode.Success, "{\"frameIdxInParent\":" + IdxInParent + "}"), frameId);
            }
            if (Delay > TimeSpan.Zero)
            {
                await Task.Delay(Delay);
            }
            string request = UnwrapRequest(script);
            Requests.Add(request);
            return new FrameExecutorResult(Answer(request), frameId);
        }

        /// <summary>
        /// The request JSON inside a script of <see cref="CodeGenScripts.WrapRequestInput"/>.
        /// </summary>
        public static string UnwrapRequest(string script)
        {
            int start = script.IndexOf('(') + 1;
            int end = script.LastIndexOf(',');
            return System.Text.Json.JsonSerializer.Deserialize<string>(script.Substring(start, end - start));
        }
    }
}
