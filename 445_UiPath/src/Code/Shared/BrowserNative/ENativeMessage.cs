namespace UiPath.Code.Shared.BrowserNative
{
    /// <summary>
    /// Message ids of the browser requests; each request class fixes its own id in its
    /// constructor and in its generated C++ constructor.
    /// </summary>
    enum ENativeMessage
    {
        GetHtmlFromPoint,
        GetFocusedHtmlElement,
        SetFocusedHtmlElement,
        GetHtmlAttributesList,
        GetHtmlAttrValuesList,
        SetHtmlAttribute,
        GetSelectorAttributeNames,
        IsHtmlElemValid,
        IsHtmlElemDisabled,
        GetHtmlDevicePixelRatio,
        GetTextFromScreenRect,
        InjectAndRunJs,
        Navigate,
        NavigationCommand,
        ReplaceTabAndNavigate,
        GetTabCount,
        IsBrowserTabActive
    }
}
