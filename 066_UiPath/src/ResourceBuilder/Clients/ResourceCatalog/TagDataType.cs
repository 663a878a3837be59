namespace UiPath.ResourceBuilder.Clients.ResourceCatalog
{
    /// <summary>
    /// Value data type.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum TagDataType
    {
        [System.Runtime.Serialization.EnumMember(Value = @"String")]
        String = 0,
        [System.Runtime.Serialization.EnumMember(Value = @"Number")]
        Number = 1,
        [System.Runtime.Serialization.EnumMember(Value = @"Boolean")]
        Boolean = 2,
        [System.Runtime.Serialization.EnumMember(Value = @"Regex")]
        Regex = 3,
    }
}
