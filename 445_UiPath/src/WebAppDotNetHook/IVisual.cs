namespace UiPath.WebAppDotNetHook
{
    /// <summary>
    /// An element of the host's UI framework (a WPF visual or a WinForms control), as the browser
    /// definitions see it.
    /// </summary>
    interface IVisual
    {
        /// <summary>
        /// The framework's own element.
        /// </summary>
        object RawElement { get; }
    }
}
