namespace UiPath.Code.Shared.BrowserDefines
{
    internal enum BrowserType
    {
        Chrome = 0
    }
}
