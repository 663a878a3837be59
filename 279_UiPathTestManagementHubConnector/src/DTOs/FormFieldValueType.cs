namespace UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;

/// <summary>
/// Kind of value a connector form field accepts.
/// </summary>
public enum FormFieldValueType
{
    String,
    Boolean,
    Number,
    Choice,
    Secret,
    Stream,
    Password,
    Integer,
    Select,
    QtestType,
}
