/*
 * Registers AutoMapper with the service collection and defines, in one configuration callback, the
 * type maps the web layer uses: commands onto entities or IdentityServer models, entities onto
 * DTOs, a few reverse maps, and conversions of plain strings into hashed secrets. Most maps rely
 * on AutoMapper's name-matching conventions. Custom rules cover nullable booleans, partial user
 * updates, group type and members, and flattened partition ids. The assembly holding Startup is
 * also passed to AddAutoMapper, so profiles found there are registered alongside these inline
 * maps.
 */
using AutoMapper;
using IdentityModel;
using ClientSecret = IdentityServer4.EntityFramework.Entities.ClientSecret;
using IdentityServer4.Models;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using UiPath.IdentityServer.Application.Directory.Local;
using UiPath.IdentityServer.Application.Filtering;
using UiPath.IdentityServer.Common;
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.Web.Application.Commands;
using UiPath.IdentityServer.Web.Application.Commands.ApiResource;
using UiPath.IdentityServer.Web.Application.Commands.Client;
using UiPath.IdentityServer.Web.Application.Commands.ClientSecret;
using UiPath.IdentityServer.Web.Application.Commands.DirectoryConnection;
using UiPath.IdentityServer.Web.Application.Commands.ExternalIdentityProvider;
using UiPath.IdentityServer.Web.Application.Commands.Group;
using UiPath.IdentityServer.Web.Application.Commands.IdentityResource;
using UiPath.IdentityServer.Web.Application.Commands.MessageTemplate;
using UiPath.IdentityServer.Web.Application.Commands.Setting;
using UiPath.IdentityServer.Web.Application.Commands.Tenant;
using UiPath.IdentityServer.Web.Application.Commands.User;
using UiPath.IdentityServer.Web.Application.Dto;
using UiPath.IdentityServer.Web.Application.QueryFilters;

namespace UiPath.IdentityServer.Web.Extensions.Configuration
{
    /// <summary>
    /// Holds only the startup extension that wires up object mapping.
    /// </summary>
    internal static class AutoMapperExtensions
    {
        /// <summary>
        /// Extends IServiceCollection so startup code can register the mapper in one call; the maps
        /// exist only after this has run.
        /// </summary>
        internal static IServiceCollection AddAndConfigureAutoMapper(this IServiceCollection services)
        {
            services.AddAutoMapper( configuration =>
            {
                // A null source keeps the destination's current value instead of forcing false, so
                // mapping null onto an existing true property leaves it true, while an explicit
                // false still writes false. It applies wherever a bool? source member meets a bool
                // destination member in the maps below.
                configuration.CreateMap<bool?, bool>().ConvertUsing((source, dest) => source ?? dest);
                //------------------------------Commands to Models-------------------------------//
                ///<summary>-------------- ApiResouces -----------------</summary>
                configuration.CreateMap<CreateApiResourceCommand, ApiResource>();
                configuration.CreateMap<UpdateApiResourceCommand, ApiResource>();
                ///<summary>-------------- Tenants -----------------</summary>
                configuration.CreateMap<CreateTenantCommand, Tenant>();
                configuration.CreateMap<UpdateTenantCommand, Tenant>();
                ///<summary>-------------- ExternalIdentityProvider -----------------</summary>
                configuration.CreateMap<CreateExternalIdentityProviderCommand, ExternalIdentityProvider>();
                configuration.CreateMap<UpdateExternalIdentityProviderCommand, ExternalIdentityProvider>();
                ///<summary>-------------- Users -----------------</summary>
                configuration.CreateMap<CreateUserCommandBase, ApplicationUser>();
                ///<summary>-------------- Settings -----------------</summary>
                configuration.CreateMap<CreateOrUpdateSettingCommand, Setting>();
                //------------------------------Models to Dto-------------------------------//
                configuration.CreateMap<ApplicationUser, UserDto>()
                    .ForMember(d => d.GroupIDs, opts => opts.MapFrom(s => s.Groups.Select(g => g.GroupId)));

                configuration.CreateMap<Tenant, TenantDto>();
                configuration.CreateMap<Tenant, TenantSelectionDto>();
                configuration.CreateMap<Setting, SettingDto>();
                configuration.CreateMap<ExternalIdentityProvider, ExternalIdentityProviderDto>();
                // Flattens the partition's GlobalId into the DTO, so the Partition navigation must
                // be loaded for the value to be filled.
                configuration.CreateMap<UserLoginAttempt, UserLoginAttemptDto>()
                    .ForMember(destination => destination.PartitionGlobalId, s => s.MapFrom(src => src.Partition.GlobalId));
                // The reverse map has no matching rule, so PartitionGlobalId is not written back
                // into a Partition.
                configuration.CreateMap<UserLoginAttemptDto, UserLoginAttempt>();

                configuration.CreateMap<CreateIdentityResourceCommand, IdentityResource>();
                configuration.CreateMap<UpdateIdentityResourceCommand, IdentityResource>();

                configuration.CreateMap<Language, LanguageDto>();

                configuration.CreateMap<CreateClientCommand, Client>();
                configuration.CreateMap<UpdateClientCommand, Client>();
                configuration.CreateMap<ExternalIdentityProvider, Web.Models.ExternalIdentityProviderModel>();
                configuration.CreateMap<MessageTemplate, MessageTemplateDto>();
                configuration.CreateMap<UpdateMessageTemplateCommand, MessageTemplate>();
                configuration.CreateMap<CreateMessageTemplateCommand, MessageTemplate>();

                ///<summary>-------------- UsersManagement -----------------</summary>
                configuration.CreateMap<UpdateUserCommand, ApplicationUser>()
                    .ForAllMembers(opts => opts.Condition((src, dest, srcMember) =>
                    {
                        // Each member whose source value is null is skipped, so an update command
                        // carrying only, say, a new email changes that field and leaves every
                        // other user field as stored. Non-nullable value-type members are never
                        // null and are always copied.
                        return srcMember != null;
                    }));
                ///<summary>-------------- UsersManagement -----------------</summary>
                configuration.CreateMap<CreateUserLoginCommand, UserLoginInfo>().ConstructUsing(s => new UserLoginInfo(s.LoginProvider, s.ProviderKey, s.ProviderDisplayName));

                configuration.CreateMap<RobotClientSecretCommand, RobotProperties>();
                configuration.CreateMap<RobotPropertiesDeleteCommand, RobotProperties>();

                configuration.CreateMap<RobotProperties, RobotClientSecretDto>();

                // The string is hashed with SHA-256 before it is wrapped, and the secret gets no
                // expiration; only the hash reaches the mapped object.
                configuration.CreateMap<string, Secret>().ConstructUsing(value => new Secret(value.ToSha256(), default(DateTime?)));
                // Hashes the string in the same way for the database ClientSecret entity, leaving
                // its other properties at their defaults.
                configuration.CreateMap<string, ClientSecret>().ConstructUsing(value => new ClientSecret { Value = value.ToSha256() });

                configuration.CreateMap<PagingOptions, PagingOptionsDto>();
                configuration.CreateMap<PagingOptionsDto, PagingOptions>();
                // The Type overload is needed because the generic argument is open; AutoMapper
                // closes SortOptionsDto<> with the concrete type requested at mapping time.
                configuration.CreateMap(typeof(SortOptions), typeof(SortOptionsDto<>));
                configuration.CreateMap(typeof(SortOptionsDto<>), typeof(SortOptions));
                configuration.CreateMap<SortOrder, SortOrderDto>();
                // Maps any PagedResult<T> to PagedResultDto<T>; for PagedResult<Tenant> to
                // PagedResultDto<TenantDto>, the items go through the Tenant to TenantDto map
                // above.
                configuration.CreateMap(typeof(PagedResult<>), typeof(PagedResultDto<>));

                // Partitions
                configuration.CreateMap<CreatePartitionCommand, Partition>();
                configuration.CreateMap<Partition, PartitionDto>();

                // Groups
                configuration.CreateMap<Group, GroupDto>()
                    .ForMember(g => g.Type, opts => opts.MapFrom(s => Constants.WellKnownGroupIdsSet.Contains(s.Id) ? GroupType.BuiltIn : GroupType.Custom))
                    .ForMember(g => g.Members, opts => opts.MapFrom((src, dest, destMember, context) =>
                    {
                        // The callback receives the resolution context so each member user is
                        // converted by LocalDirectoryMappings.ToDirectoryEntity with the same
                        // mapper.
                        var members = src.UserMembers;

                        // When UserMembers is null, Members becomes null rather than an empty
                        // sequence.
                        if (members == null)
                            return null;

                        return members.Select(membership => LocalDirectoryMappings.ToDirectoryEntity(membership.User, context));
                    }))
                    .ForMember(g => g.DisplayName, opts => opts.MapFrom(s => s.Name));
                configuration.CreateMap<CreateGroupCommand, Group>();
                configuration.CreateMap<UpdateGroupCommand, Group>();

                // Directory connections
                configuration.CreateMap<CreateDirectoryConnectionCommand, DirectoryConnection>();
                configuration.CreateMap<UpdateDirectoryConnectionCommand, DirectoryConnection>();
                // Directory connections are mapped both ways with default conventions, so DTO
                // fields must keep the entity's property names to round-trip.
                configuration.CreateMap<DirectoryConnection, DirectoryConnectionDto>();
                configuration.CreateMap<DirectoryConnectionDto, DirectoryConnection>();


            }, typeof(Startup));

            // Returns the same collection so further registrations can be chained.
            return services;
        }
    }
}
