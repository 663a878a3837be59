using System;

namespace UiPath.Studio.Contracts.MVVM
{
    /// <summary>
    /// A view model that opens the links of its texts itself.
    /// </summary>
    public interface IHyperlinkHandler
    {
        /// <summary>Opens the link; false leaves it to the system's browser.</summary>
        bool NavigateToUri(Uri uri, string caption);
    }
}
