/*
 * Registers AutoMapper conversions for defects between commands, domain entities, DTOs, connector
 * events and JSON Patch documents, mostly by matching property names. ForMember renames or
 * combines fields where names differ. A patch against the defect DTO is converted in two steps:
 * first to the priority-and-status command with unsupported paths removed, then to the entity
 * patch.
 */
using System;
using AutoMapper;
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.AspNetCore.JsonPatch.Operations;
using System.Linq;
using System.Reflection;
using UiPath.TestManagementHub.Common;
using ConnectorCommands = UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Domain;

namespace UiPath.TestManagementHub.TestManagement.Mapping
{
    public class DefectProfile : Profile
    {
        public DefectProfile()
        {
            CreateMap<DefectCreated, ConnectorCommands.CreateConnectorDefect>();

            CreateMap<CreateDefect, DefectEntity>();
            // The DTO's Description joins the entity's Description and Logs with
            // Environment.NewLine when Logs has non-whitespace text, so "Crash" and "at Foo()"
            // become "Crash", newline, "at Foo()"; otherwise Description passes through unchanged.
            CreateMap<DefectEntity, DefectDto>()
                .ForMember(dest => dest.Description, x => x
                    .MapFrom(x => string.IsNullOrWhiteSpace(x.Logs) ? x.Description : x.Description + Environment.NewLine + x.Logs));

            CreateMap<DefectDto, DefectCreated>();
            CreateMap<CreateDefectFromTestCaseLog, DefectCreated>();

            CreateMap<CreateDefectFromTestCaseLogRequest, CreateDefectFromTestCaseLog>();

            // The synced event names its fields differently: Id becomes DefectId, Key becomes
            // ExternalKey and ExternalUrl becomes ExternalLink.
            CreateMap<ConnectorDefectSynced, CreateConnectorDefect>()
                .ForMember(src => src.DefectId, opt => opt.MapFrom(x => x.Id))
                .ForMember(src => src.ExternalKey, opt => opt.MapFrom(x => x.Key))
                .ForMember(src => src.ExternalLink, opt => opt.MapFrom(x => x.ExternalUrl));

            CreateMap<ConnectorDefectSynced, DeleteDefect>();
            CreateMap<ConnectorDefectSynced, UnlinkTestCaseLogFromDeletedDefect>()
                .ForMember(dest => dest.DefectId, opt => opt.MapFrom(src => src.Id));

            CreateMap<ConnectorDefectSynced, UpdateDefectSyncStatus>();

            CreateMap<ConnectorDefectEntity, ConnectorDefectDto>();
            CreateMap<CreateConnectorDefect, ConnectorDefectEntity>();
            CreateMap<UpdateConnectorDefect, ConnectorDefectEntity>();

            // Lets the document map below convert each operation individually.
            CreateMap<Operation<DefectDto>, Operation<UpdateDefectPriorityAndStatus>>();
            CreateMap<JsonPatchDocument<DefectDto>, JsonPatchDocument<UpdateDefectPriorityAndStatus>>()
                .AfterMap((src, dest) =>
                {
                    // Drops each copied operation whose path is not "/" plus a lowercased command
                    // property name; the match is exact and case-sensitive, so with a Status
                    // property "/status" stays while "/Status", "/title" and "/status/x" are
                    // removed.
                    var possiblePaths = typeof(UpdateDefectPriorityAndStatus)
                        .GetProperties()
                        .Select(prop => $"/{prop.Name}".ToLower());

                    dest.Operations.RemoveAll(operation => !possiblePaths.Contains(operation.path));
                });

            CreateMap<Operation<UpdateDefectPriorityAndStatus>, Operation<DefectEntity>>();
            CreateMap<JsonPatchDocument<UpdateDefectPriorityAndStatus>, JsonPatchDocument<DefectEntity>>();

            CreateMap<DeleteDefect, UnlinkTestCaseLogFromDeletedDefect>()
                .ForMember(dest => dest.DefectId, opt => opt.MapFrom(src => src.Id));
        }
    }
}
