/*
 * Holds a collection of test cases, with no JSON attributes.
 */
using System.Collections.Generic;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class ObjectsByObjectLabelDto
    {
        public IEnumerable<TestCaseDto> TestCases { get; set; }
    }
}
