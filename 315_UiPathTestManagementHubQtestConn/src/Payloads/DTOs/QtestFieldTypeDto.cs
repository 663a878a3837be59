/*
 * An id and name pair for one qTest field type, used for defect and requirement types.
 */
namespace UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;

public class QtestFieldTypeDto
{
    public int Id { get; set; }

    public string Name { get; set; }
}
