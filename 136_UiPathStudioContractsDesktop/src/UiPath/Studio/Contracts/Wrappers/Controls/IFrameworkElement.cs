namespace UiPath.Studio.Contracts.Wrappers.Controls
{
    /// <summary>A view element as its callers read it (the desktop wraps a WPF element).</summary>
    public interface IFrameworkElement
    {
        /// <summary>True once the element is laid out and shown.</summary>
        bool IsLoaded { get; }
    }
}
