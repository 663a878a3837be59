/*
 * Maps Redmine trackers to DTOs and builds the RedmineConfiguration used to reach Redmine, from
 * either a saved configuration command or a tracker fetch request.
 */
using AutoMapper;
using UiPath.TestManagementHub.Redmine.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Redmine.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.RedmineApi;
using UiPath.TestManagementHub.RedmineApi.Serialization.Get;

namespace UiPath.TestManagementHub.Redmine.Connector.Mapping;

public class RedmineTrackerProfile : Profile
{
    public RedmineTrackerProfile()
    {
        CreateMap<RedmineTracker, RedmineTrackerDto>();
        CreateMap<CreateOrUpdateRedmineConfiguration, RedmineConfiguration>()
            .ForMember(dest => dest.EncryptedPassword, opts => opts.MapFrom(src => src.Password));

        CreateMap<FetchTrackersFromRedmine, RedmineConfiguration>()
            .ForMember(dest => dest.EncryptedPassword, opts => opts.MapFrom(src => src.Password));
    }
}
