/*
 * Declares a contract for listing third-party applications and for obtaining a token for one
 * application chosen by its identifier.
 */
using System;
using System.Collections.Generic;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.UserManagement.Services
{
    public interface IThirdPartyAuthService
    {
        ApplicationTokenDto ObtainApplictionToken(Guid applicationId);
        IEnumerable<ApplicationDto> GetApplications();
    }
}
