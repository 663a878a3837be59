/*
 * Update request that reuses every field of CreateTestResultOverrideRequest without adding any.
 */
namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class UpdateTestResultOverrideRequest : CreateTestResultOverrideRequest
{
}
