/*
 * Reports whether a web project could be accessed. Instances are created only through the two
 * factory methods.
 */
using System;

namespace UiPath.Studio.Shell.WebProjects.Models;

public sealed class WebProjectAccessEventArgs : EventArgs
{
    /// <summary>
    /// NoWebProject leaves ErrorMessage null and IsWebProjectAccessible false.
    /// </summary>
    private WebProjectAccessEventArgs(string studioWebUrl)
    {
        StudioWebUrl = studioWebUrl;
    }

    private WebProjectAccessEventArgs(string studioWebUrl, string errorMessage)
    {
        StudioWebUrl = studioWebUrl;
        ErrorMessage = errorMessage;
        // Access depends only on the message: AccessError with a null or empty message yields
        // IsWebProjectAccessible true.
        IsWebProjectAccessible = string.IsNullOrEmpty(ErrorMessage);
    }

    public static WebProjectAccessEventArgs NoWebProject(string studioWebUrl)
    {
        return new WebProjectAccessEventArgs(studioWebUrl);
    }

    public static WebProjectAccessEventArgs AccessError(string studioWebUrl, string errorMessage = null)
    {
        return new WebProjectAccessEventArgs(studioWebUrl, errorMessage);
    }

    public string StudioWebUrl { get; }
    public string ErrorMessage { get; }
    
    public bool IsWebProjectAccessible { get; }
}
