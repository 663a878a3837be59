namespace UiPath.Core.Model.Assets
{
    /// <summary>
    /// Kind of value a stored setting holds. Members have no explicit numbers, so a new member goes
    /// at the end to keep existing numbers.
    /// </summary>
    public enum AssetValueType
    {
        DBConnectionString, // any string SQL connection string, for the WF Activity
        HttpConnectionString, //any HttpClient connection string; way of defining the hostname
        Text, // just a regular string value
        Bool, // bool value
        Integer, // int value

        Credential, // username/password credentials
        WindowsCredential, //the credentials used for windows authentication
        KeyValueList, // multi-value dictionary
    }
}
