using System;

namespace UiPath.Studio.Analytics
{
    /// <summary>
    /// What every analytics event of the studio carries about where it happened (the open
    /// project); serializable, so that the workflow domain can be handed it.
    /// </summary>
    [Serializable]
    public class AnalyticsContext
    {
    }
}
