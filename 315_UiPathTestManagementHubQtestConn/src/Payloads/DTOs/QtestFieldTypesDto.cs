/*
 * Groups the field types available for defects and for requirements, each as a list of id and name
 * pairs.
 */
using System.Collections.Generic;

namespace UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;

public class QtestFieldTypesDto
{
    public IEnumerable<QtestFieldTypeDto> Defects { get; set; }

    public IEnumerable<QtestFieldTypeDto> Requirements { get; set; }
}
