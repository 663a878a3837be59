/*
 * Two Mask overloads, one for a single SettingDto and one for a sequence of form fields, each
 * returning the masked result.
 */
using System.Collections.Generic;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

public interface IMaskingService
{
    SettingDto Mask(SettingDto setting);
    
    IEnumerable<FormFieldDto> Mask(IEnumerable<FormFieldDto> formFields);
}
