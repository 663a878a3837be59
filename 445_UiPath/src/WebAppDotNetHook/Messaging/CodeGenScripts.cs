namespace WebAppDotNetHook.Messaging
{
    /// <summary>
    /// Scripts that the hook runs in a page frame; each evaluates to JSON text.
    /// </summary>
    static class CodeGenScripts
    {
        /// <summary>
        /// The browser driver's entry in a page frame, set up by the driver's content script.
        /// </summary>
        const string DriverEntry = "window.embeddedDriver";

        /// <summary>
        /// The frame's index among its parent's frames (-1 for a top frame), as
        /// <c>{"frameIdxInParent": n}</c>.
        /// </summary>
        public const string FrameGetIdxInParent =
            "JSON.stringify({ frameIdxInParent: window.parent === window ? -1 : Array.prototype.indexOf.call(window.parent.frames, window) })";

        /// <summary>
        /// Hands a request's JSON to the driver of the frame, tagged with the caller's index; the
        /// script evaluates to the driver's answer.
        /// </summary>
        public static string WrapRequestInput(string inputJson, int requestIdx)
        {
            string input = System.Text.Json.JsonSerializer.Serialize(inputJson);
            return $"{DriverEntry}.handleRequest({input}, {requestIdx})";
        }
    }
}
