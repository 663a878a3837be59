namespace UiPath.Core.Activities.Design
{
    /// <summary>Selector helpers of the client designers; the empty activity's designer imports it and uses none yet.</summary>
    public static class ClientSelectorHelper
    {
    }
}
