namespace UiPath.ResourceBuilder.Clients.ResourceCatalog
{
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum PageDirection
    {
        [System.Runtime.Serialization.EnumMember(Value = @"First")]
        First = 0,
        [System.Runtime.Serialization.EnumMember(Value = @"Last")]
        Last = 1,
        [System.Runtime.Serialization.EnumMember(Value = @"Next")]
        Next = 2,
        [System.Runtime.Serialization.EnumMember(Value = @"Previous")]
        Previous = 3,
    }
}
