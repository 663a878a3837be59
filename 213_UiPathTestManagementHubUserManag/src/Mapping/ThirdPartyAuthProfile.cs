/*
 * Registers an AutoMapper map from ThirdPartyApplicationConfiguration to ApplicationDto, which
 * copies the properties whose names match.
 */
using AutoMapper;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.UserManagement.Mapping
{
    public class ThirdPartyAuthProfile : Profile
    {
        public ThirdPartyAuthProfile()
        {
            CreateMap<ThirdPartyApplicationConfiguration, ApplicationDto>();
        }
    }
}
