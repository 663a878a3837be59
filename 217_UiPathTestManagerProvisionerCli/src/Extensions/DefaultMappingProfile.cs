using AutoMapper;
using UiPath.TestManager.Provisioner.IdentityServer.Api.Dto;

namespace UiPath.TestManager.Provisioner.Cli.Extensions;

/// <summary>
/// An identity client as read is turned into the update command that is sent back for it.
/// </summary>
public class DefaultMappingProfile : Profile
{
    public DefaultMappingProfile()
    {
        CreateMap<Client, UpdateClientCommand>();
    }
}
