/*
 * Tells AutoMapper how the snake_case OAuth request fields (client_id, client_secret, grant_type,
 * scope) map onto the PascalCase properties of AccessTokenRequestDto. TokenController relies on
 * this mapping before it hands a request to the token service.
 */
using UiPath.Orchestrator.Security.IdentityProvider.Dto;
using UiPath.Orchestrator.Security.IdentityProvider.Model;
using AutoMapper;

namespace UiPath.Orchestrator.Security.IdentityProvider
{
    public class AccessTokenMappingProfile : Profile
    {
        public AccessTokenMappingProfile()
        {
            // Each ForMember is needed because the source and destination names differ, so the
            // convention-based matching would not pair them.
            CreateMap<AccessTokenRequest, AccessTokenRequestDto>()
                .ForMember(dest => dest.ClientId, map => map.MapFrom(src => src.client_id))
                .ForMember(dest => dest.ClientSecret, map => map.MapFrom(src => src.client_secret))
                .ForMember(dest => dest.GrantType, map => map.MapFrom(src => src.grant_type))
                .ForMember(dest => dest.Scope, map => map.MapFrom(src => src.scope));
        }
    }
}
