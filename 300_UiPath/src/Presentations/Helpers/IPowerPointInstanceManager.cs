namespace UiPath.Presentations.Helpers
{
    /// <summary>
    /// Hands out the presentation application, attached to a running one or started.
    /// </summary>
    internal interface IPowerPointInstanceManager
    {
        PptComWrapper StartOrAttach(bool startVisible);
        PptComWrapper Attach();
        void ForceClose();
    }
}
