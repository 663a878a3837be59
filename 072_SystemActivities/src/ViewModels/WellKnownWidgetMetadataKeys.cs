namespace System.Activities.ViewModels
{
    /// <summary>Widget metadata keys; each value equals its constant name.</summary>
    public static class WellKnownWidgetMetadataKeys
    {
        public const string Min = nameof(Min);
        public const string Max = nameof(Max);
        public const string Step = nameof(Step);
        public const string SupportOnlyDataSourceValues = nameof(SupportOnlyDataSourceValues);
    }
}
