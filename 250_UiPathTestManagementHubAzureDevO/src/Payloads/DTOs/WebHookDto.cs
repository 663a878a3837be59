/*
 * Base webhook body holding the event id and its type, together with the three work item event
 * names.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;

public class WebHookDto
{
    public const string WORK_ITEM_CREATED = "workitem.created";
    public const string WORK_ITEM_UPDATED = "workitem.updated";
    public const string WORK_ITEM_DELETED = "workitem.deleted";

    public const string WORK_ITEM_CREATED_TEST = "d2d46fb1-dba5-403c-9373-427583f19e8c";
    public const string WORK_ITEM_UPDATED_TEST = "27646e0e-b520-4d2b-9411-bba7524947cd";
    public const string WORK_ITEM_DELETED_TEST = "72da0ade-0709-40ee-beb7-104287bf7e84";

    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("eventType")]
    public string EventType { get; set; }

    /// <summary>
    /// Compares its argument, not Id, with the three fixed id constants; a null argument gives
    /// false, since each constant's Equals returns false for null.
    /// </summary>
    public bool IsTestCall(string id) =>
        WORK_ITEM_CREATED_TEST.Equals(id) || WORK_ITEM_UPDATED_TEST.Equals(id) || WORK_ITEM_DELETED_TEST.Equals(id);
}
