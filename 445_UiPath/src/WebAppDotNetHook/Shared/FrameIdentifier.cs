namespace WebAppDotNetHook.Shared
{
    /// <summary>
    /// Names a frame of a browser to its wrapper; what it holds is the wrapper's.
    /// </summary>
    class FrameIdentifier
    {
    }
}
