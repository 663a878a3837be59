/*
 * Configures AutoMapper to turn a SendNotification command into a PublicationRequest, fixing the
 * publisher name and turning the message parameters into JSON.
 */
using AutoMapper;
using NotificationService.Api.Client.Models;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Notification.Abstractions.Commands;

namespace UiPath.TestManagementHub.Notification.Mapping;

public class NotificationRequestProfile : Profile
{
    public NotificationRequestProfile()
    {
        CreateMap<SendNotification, PublicationRequest>()
            .ForMember(dest => dest.PublisherName, opt => opt.MapFrom(src => "Testmanager"))
            .ForMember(dest => dest.MessageParam, opt => opt.MapFrom(src => JsonConvert.SerializeObject(src.MessageParam)));
    }
}
