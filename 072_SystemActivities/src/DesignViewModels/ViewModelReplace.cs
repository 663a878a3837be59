namespace System.Activities.DesignViewModels
{
    /// <summary>
    /// Identifies an activity that is replaced by another activity in the design hierarchy.
    /// </summary>
    public sealed record ViewModelReplace(string OldActivityIdRef, string NewActivityIdRef);
}
