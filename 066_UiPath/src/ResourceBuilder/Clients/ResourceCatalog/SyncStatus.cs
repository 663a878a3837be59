namespace UiPath.ResourceBuilder.Clients.ResourceCatalog
{
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum SyncStatus
    {
        [System.Runtime.Serialization.EnumMember(Value = @"NotStarted")]
        NotStarted = 0,
        [System.Runtime.Serialization.EnumMember(Value = @"InProgress")]
        InProgress = 1,
        [System.Runtime.Serialization.EnumMember(Value = @"Complete")]
        Complete = 2,
        [System.Runtime.Serialization.EnumMember(Value = @"Failed")]
        Failed = 3,
    }
}
