namespace UiPath.Word.Windows.Utilities
{
    /// <summary>
    /// Hands out the Word application, attached to a running one or started.
    /// </summary>
    internal interface IWordInstanceManager
    {
        WordComWrapper StartOrAttach(bool startVisible = true);
        WordComWrapper Attach();
        void ForceClose();
    }
}
