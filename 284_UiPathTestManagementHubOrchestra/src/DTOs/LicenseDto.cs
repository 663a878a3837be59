/*
 * License response shape that exposes, under Allowed, an integer allowance for test automation.
 */
namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class LicenseDto
    {
        public LicenseFieldsDto Allowed { get; set; }
    }

    public class LicenseFieldsDto
    {
        public int TestAutomation { get; set; }
    }
}
